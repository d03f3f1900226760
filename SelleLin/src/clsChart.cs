/*
 * Wraps a WinForms Chart so it can be zoomed with the mouse wheel, shows the axis value under the
 * pointer, and plots calibration tables, confirmation errors and history traces. The constructor
 * hooks the wheel and move events. MouseMove stores the pointer's axis position in MouseX and
 * MouseY; the wheel zoom uses that position as its focus, and the context-menu handlers copy it
 * into the assigned text boxes. The display methods build series from the static templates,
 * replace the chart's series and then call AxisRange, which fills any limit left open from
 * GetChartRange's scan of the plotted points. The axis methods act on the first chart area only.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

using System.Windows.Forms.DataVisualization.Charting;

namespace SelleLin
{
    /// <summary>
    /// Holds one Chart plus the label and pointer state tied to it, so one instance is created per
    /// chart control.
    /// </summary>
    public class clsChart
    {
        /// <summary>
        /// Position read-out placed over the chart's top-right corner; MouseMove rewrites its text
        /// on each pointer move.
        /// </summary>
        private Label lblPos = null;
        /// <summary>
        /// Re-entrancy guard for ChartSpanZoom: it is set for the whole of a zoom so that a nested
        /// call made while the view changes returns at once.
        /// </summary>
        private bool spanZoomInProg = false;
        /// <summary>
        /// Re-entrancy guard for chart_MouseMove, in the same way as spanZoomInProg.
        /// </summary>
        private bool mouseMoveInProg = false;

        /// <summary>
        /// The chart must already have at least one chart area and one legend, because index 0 of
        /// both is used without a check. Series already on the chart are removed, and X starts at
        /// 0.
        /// </summary>
        public clsChart(Chart cht, E_ContextMenu Econtext = E_ContextMenu.none)
        {
            Cht = cht;
            cht.Series.Clear();
            cht.ChartAreas[0].AxisX.Minimum = 0.0;

            // The wheel zooms around the pointer; the move handler keeps MouseX and MouseY current
            // for that zoom and for the menu handlers.
            cht.MouseWheel += this.chart_MouseWheel;
            cht.MouseMove += this.chart_MouseMove;

            cht.ChartAreas[0].CursorX.AutoScroll = true;
            cht.ChartAreas[0].AxisX.ScaleView.Zoomable = true;
            cht.ChartAreas[0].AxisX.ScrollBar.ButtonStyle = ScrollBarButtonStyles.SmallScroll;
            cht.ChartAreas[0].AxisX.ScaleView.MinSize = 0;
            cht.ChartAreas[0].AxisX.IsMarginVisible = false;

            cht.ChartAreas[0].CursorY.AutoScroll = true;
            cht.ChartAreas[0].AxisY.ScaleView.Zoomable = true;
            cht.ChartAreas[0].AxisY.ScrollBar.ButtonStyle = ScrollBarButtonStyles.SmallScroll;
            cht.ChartAreas[0].AxisY.ScaleView.MinSize = 0;
            cht.ChartAreas[0].AxisY.IsMarginVisible = false;

            cht.ContextMenuStrip = null;
            cht.Legends[0].Enabled = false;

            // Add Pos display
            if (lblPos == null)
                lblPos = new Label();
            // If the chart has no parent yet, the label is not added to any form, but MouseMove
            // still updates its text.
            cht.Parent?.Controls.Add(lblPos);
            // The widest expected text is set first so the auto-sized label's width can be used to
            // line its right edge up with the chart's right edge.
            lblPos.Text = "X:88,888.888 Y:88,888.888";
            lblPos.AutoSize = true;
            lblPos.Enabled = true;
            lblPos.Location = new Point(cht.Location.X + cht.Size.Width - lblPos.Width, cht.Location.Y);
            // With right and top anchoring, the label stays in the corner when the form is
            // resized.
            lblPos.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            lblPos.BringToFront();

            // The none style gives only a full-zoom item. calScan adds items that copy the last
            // pointer X into the Lin, Reg and Poly start and end text boxes, with the Reg and Poly
            // items in submenus. Any other value leaves the chart with no context menu.
            switch (Econtext)
            {
                case E_ContextMenu.none:
                    ContextMenuStrip rightClickOption = new ContextMenuStrip();
                    rightClickOption.Items.Add("zoom 100%", null, Zoom100_Click);
                    cht.ContextMenuStrip = rightClickOption;
                    break;
                case E_ContextMenu.calScan:
                    ContextMenuStrip calScanMenu = new ContextMenuStrip();
                    calScanMenu.Items.Add("Near Start", null, NearLinStart_Click);
                    calScanMenu.Items.Add("Near End", null, NearLinEnd_Click);
                    calScanMenu.Items.Add("Far Start", null, FarLinStart_Click);
                    calScanMenu.Items.Add("Far End", null, FarLinEnd_Click);
                    calScanMenu.Items.Add(new ToolStripSeparator());

                    ToolStripMenuItem mnuRegRange = new ToolStripMenuItem("Reg Range");
                    mnuRegRange.DropDownItems.Add("Near Reg Range Start", null, NearRegStart_Click);
                    mnuRegRange.DropDownItems.Add("Near Reg Range End", null, NearRegEnd_Click);
                    mnuRegRange.DropDownItems.Add("Far Reg Range Start", null, FarRegStart_Click);
                    mnuRegRange.DropDownItems.Add("Far Reg Range End", null, FarRegEnd_Click);
                    calScanMenu.Items.Add(mnuRegRange);

                    ToolStripMenuItem mnuPolyRange = new ToolStripMenuItem("Poly Range");
                    mnuPolyRange.DropDownItems.Add("Near Poly Range Start", null, NearPolyStart_Click);
                    mnuPolyRange.DropDownItems.Add("Near Poly Range End", null, NearPolyEnd_Click);
                    mnuPolyRange.DropDownItems.Add("Far Poly Range Start", null, FarPolyStart_Click);
                    mnuPolyRange.DropDownItems.Add("Far Poly Range End", null, FarPolyEnd_Click);
                    calScanMenu.Items.Add(mnuPolyRange);

                    calScanMenu.Items.Add(new ToolStripSeparator());
                    calScanMenu.Items.Add("zoom 100%", null, Zoom100_Click);
                    cht.ContextMenuStrip = calScanMenu;
                    break;
            }

            // Cursor positions snap to multiples of 0.001 axis units, so MouseX and MouseY, which
            // are read from the cursors, carry at most three decimals.
            cht.ChartAreas[0].CursorX.Interval = 0.001;
            cht.ChartAreas[0].AxisX.LabelStyle.Format = "G5";
            cht.ChartAreas[0].CursorY.Interval = 0.001;
            cht.ChartAreas[0].AxisY.LabelStyle.Format = "G5";
            cht.ChartAreas[0].AxisY2.LabelStyle.Format = "G5";
        }



        public Chart Cht { get; set; }
        /// <summary>
        /// Last pointer position in axis units as set by chart_MouseMove; it stays 0 until the
        /// pointer first moves over the chart.
        /// </summary>
        private double MouseX { get; set; }
        private double MouseY { get; set; }

        /// <summary>
        /// Target text boxes for the calScan menu items. Each one left null makes its menu item do
        /// nothing.
        /// </summary>
        public TextBox NearLinStart { get; set; }
        public TextBox NearLinEnd { get; set; }

        public TextBox FarLinStart { get; set; }
        public TextBox FarLinEnd { get; set; }

        public TextBox NearRegStart { get; set; }
        public TextBox NearRegEnd { get; set; }

        public TextBox FarRegStart { get; set; }
        public TextBox FarRegEnd { get; set; }

        public TextBox NearPolyStart { get; set; }
        public TextBox NearPolyEnd { get; set; }

        public TextBox FarPolyStart { get; set; }
        public TextBox FarPolyEnd { get; set; }
        #region Static



        /// <summary>
        /// Chooses which context menu the constructor builds.
        /// </summary>
        public enum E_ContextMenu
        {
            none,
            calScan
        }

        /// <summary>
        /// Chooses which per-sample value DisplayHistory plots from the history queue.
        /// </summary>
        public enum E_Display
        {
            Signal,
            DistN,
            DistF,
            Temp,
            SNR,
            SNRp
        }

        /// <summary>
        /// Line series with circle markers. It is tied to the chart area and legend named
        /// ChartArea1 and Legend1, so it only draws on a chart that has areas and legends with
        /// those names.
        /// </summary>
        public static Series TemplateCalScan(string name, Color color, ChartDashStyle style = ChartDashStyle.Solid)
        {
            Series returnSer = new Series(name);
            returnSer.BorderColor = color;
            returnSer.BorderWidth = 2;
            returnSer.ChartArea = "ChartArea1";
            returnSer.ChartType = SeriesChartType.Line;
            returnSer.BorderDashStyle = style;
            returnSer.Color = color;
            returnSer.Legend = "Legend1";
            returnSer.MarkerColor = color;
            returnSer.MarkerStyle = MarkerStyle.Circle;
            returnSer.MarkerSize = 4;
            returnSer.XValueType = ChartValueType.Double;
            returnSer.YValueType = ChartValueType.Double;

            return returnSer;
        }

        /// <summary>
        /// Same look as TemplateCalScan, but bound to the DataSource columns Distance (X) and
        /// Signal (Y) and hidden from the legend. Callers may change YValueMembers to plot another
        /// column.
        /// </summary>
        public static Series TemplateCal(string name, Color color, ChartDashStyle style = ChartDashStyle.Solid)
        {
            Series returnSer = new Series(name);
            returnSer.BorderColor = color;
            returnSer.BorderWidth = 2;
            returnSer.ChartArea = "ChartArea1";
            returnSer.ChartType = SeriesChartType.Line;
            returnSer.BorderDashStyle = style;
            returnSer.Color = color;
            returnSer.Legend = "Legend1";
            returnSer.MarkerColor = color;
            returnSer.MarkerStyle = MarkerStyle.Circle;
            returnSer.MarkerSize = 4;
            returnSer.XValueType = ChartValueType.Double;
            returnSer.YValueType = ChartValueType.Double;

            returnSer.XValueMember = "Distance";
            returnSer.YValueMembers = "Signal";
            returnSer.IsVisibleInLegend = false;

            return returnSer;
        }

        /// <summary>
        /// FastLine series without markers, used for long history traces where drawing speed
        /// matters more than per-point styling.
        /// </summary>
        public static Series TemplateScope(string name, Color color)
        {
            Series returnSer = new Series(name);
            returnSer.BorderColor = color;
            returnSer.BorderWidth = 2;
            returnSer.ChartArea = "ChartArea1";
            returnSer.ChartType = SeriesChartType.FastLine;
            returnSer.BorderDashStyle = ChartDashStyle.Solid;
            returnSer.Color = color;
            returnSer.Legend = "Legend1";
            returnSer.MarkerColor = color;
            returnSer.MarkerStyle = MarkerStyle.None;
            returnSer.MarkerSize = 2;
            returnSer.XValueType = ChartValueType.Double;
            returnSer.YValueType = ChartValueType.Double;

            return returnSer;
        }

        /// <summary>
        /// Point-only series: markers with no connecting lines, in the same style as the other
        /// templates.
        /// </summary>
        public static Series TemplatePolar(string name, Color color, ChartDashStyle style = ChartDashStyle.Solid)
        {
            Series returnSer = new Series(name);
            returnSer.BorderColor = color;
            returnSer.BorderWidth = 2;
            returnSer.ChartArea = "ChartArea1";
            returnSer.ChartType = SeriesChartType.Point;
            returnSer.BorderDashStyle = style;
            returnSer.Color = color;
            returnSer.Legend = "Legend1";
            returnSer.MarkerColor = color;
            returnSer.MarkerStyle = MarkerStyle.Circle;
            returnSer.MarkerSize = 4;
            returnSer.XValueType = ChartValueType.Double;
            returnSer.YValueType = ChartValueType.Double;

            return returnSer;
        }

        #endregion Static

        /// <summary>
        /// Converts the wheel movement into whole notches. For example, a standard notch of 120
        /// over a scroll delta of 120 gives 1. A high-resolution wheel sending 40 gives 0, which is
        /// turned into a step of 1 with the sign of the movement so that small steps still zoom.
        /// </summary>
        private void chart_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e == null) return;
            int zDelta = e.Delta / SystemInformation.MouseWheelScrollDelta;
            if (zDelta == 0)
                zDelta = Math.Sign(e.Delta);
            // Equality means only Shift alone or Control alone counts. Shift keeps the X range
            // fixed and Control keeps the Y range fixed.
            bool shiftkeyIsdown = (Control.ModifierKeys == Keys.Shift);
            bool ctrlkeyIsdown = (Control.ModifierKeys == Keys.Control);

            ChartSpanZoom(zDelta, this.MouseX, this.MouseY, shiftkeyIsdown, ctrlkeyIsdown);
        }

        /// <summary>
        /// Zooms both axes around the focus point by 10 percent of the current span per notch. The
        /// span is cut on each side in proportion to where the focus lies. Example: view 0..100
        /// with focus 25 gives xRel 0.25; one notch in moves xmin by 2.5 and xmax by 7.5, giving
        /// 2.5..92.5. A negative notch count widens the view by the same rule.
        /// </summary>
        private void ChartSpanZoom(int Zdelta, double focusX, double focusY, bool lockX, bool lockY)
        {
            if (spanZoomInProg) return;
            spanZoomInProg = true;

            double xmin, xmax, ymin, ymax;

            // The visible window is the scale view when zoomed, otherwise the full axis limits.
            if (Cht.ChartAreas[0].AxisX.ScaleView.IsZoomed)
            {
                xmin = Cht.ChartAreas[0].AxisX.ScaleView.Position;
                xmax = Cht.ChartAreas[0].AxisX.ScaleView.Size + xmin;
            }
            else
            {
                xmin = Cht.ChartAreas[0].AxisX.Minimum;
                xmax = Cht.ChartAreas[0].AxisX.Maximum;
            }

            if (Cht.ChartAreas[0].AxisY.ScaleView.IsZoomed)
            {
                ymin = Cht.ChartAreas[0].AxisY.ScaleView.Position;
                ymax = Cht.ChartAreas[0].AxisY.ScaleView.Size + ymin;
            }
            else
            {
                ymin = Cht.ChartAreas[0].AxisY.Minimum;
                ymax = Cht.ChartAreas[0].AxisY.Maximum;
            }

            double xSpan = xmax - xmin;
            double ySpan = ymax - ymin;
            double xRel = (focusX - xmin) / xSpan;
            double yRel = (focusY - ymin) / ySpan;

            // A focus outside the visible window, such as before any mouse move, zooms around the
            // centre instead.
            if (xRel > 1.0 || xRel < 0.0)
                xRel = 0.50;
            if (yRel > 1.0 || yRel < 0.0)
                yRel = 0.5;
            // sanity
            if (Zdelta > 100) Zdelta = 100;
            if (Zdelta < -100) Zdelta = -100;

            // A zero span makes every shift below zero, so the locked axis keeps its current
            // window.
            if (lockX)
                xSpan = 0;
            if (lockY)
                ySpan = 0;

            // Shifts are rounded to three decimals to match the 0.001 cursor interval.
            xmin = xmin + Math.Round(xSpan * (0.1 * Zdelta) * xRel, 3);
            xmax = xmax - Math.Round(xSpan * (0.1 * Zdelta) * (1.0 - xRel), 3);
            ymin = ymin + Math.Round(ySpan * (0.1 * Zdelta) * yRel, 3);
            ymax = ymax - Math.Round(ySpan * (0.1 * Zdelta) * (1.0 - yRel), 3);

            var chartArea = Cht.ChartAreas[0];
            // Zooming out never goes past the axis limits, so repeated outward notches stop at the
            // full range.
            if (xmin < chartArea.AxisX.Minimum) xmin = chartArea.AxisX.Minimum;
            if (xmax > chartArea.AxisX.Maximum) xmax = chartArea.AxisX.Maximum;
            if (ymin < chartArea.AxisY.Minimum) ymin = chartArea.AxisY.Minimum;
            if (ymax > chartArea.AxisY.Maximum) ymax = chartArea.AxisY.Maximum;

            Cht.ChartAreas[0].AxisX.ScaleView.Zoom(xmin, xmax);
            Cht.ChartAreas[0].AxisY.ScaleView.Zoom(ymin, ymax);

            // Scrollbar arrow steps are one percent of the new visible span.
            Cht.ChartAreas[0].AxisX.ScaleView.SmallScrollSize = (xmax - xmin) / 100;
            Cht.ChartAreas[0].AxisY.ScaleView.SmallScrollSize = (ymax - ymin) / 100;

            spanZoomInProg = false;
        }

        /// <summary>
        /// Removes every series, detaches the data source and resets all axes to 0..1. The series
        /// are removed before AxisRange so the range scan finds no points.
        /// </summary>
        public void ClearChart()
        {
            // The null-conditional makes the comparison false when Cht is null, so the loop is
            // skipped.
            while (Cht?.Series.Count > 0)
                Cht?.Series?.RemoveAt(0);

            if (Cht != null)
                Cht.DataSource = null;

            AxisRange(0, 1, 0, 1);
        }

        /// <summary>
        /// Sets the X minimum always and the X maximum only when one is passed; the Y axes are not
        /// touched.
        /// </summary>
        public void AxisRangeX(double xmin, double? xmax = null)
        {
            Cht.ChartAreas[0].AxisX.Minimum = xmin;
            if (xmax != null)
                Cht.ChartAreas[0].AxisX.Maximum = (double)xmax;
        }

        /// <summary>
        /// Only the intervals that are passed are changed; null leaves that axis as it is.
        /// </summary>
        public void AxisInterval(double? xInterval, double? yInterval = null, double? y2Interval = null)
        {
            if (xInterval != null)
                Cht.ChartAreas[0].AxisX.Interval = (double)xInterval;
            if (yInterval != null)
                Cht.ChartAreas[0].AxisY.Interval = (double)yInterval;
            if (y2Interval != null)
                Cht.ChartAreas[0].AxisY2.Interval = (double)y2Interval;
        }

        /// <summary>
        /// Sets axis to fixed range, else use chart range for no input value
        /// </summary>
        /// <param name="xmin"></param>
        /// <param name="xmax"></param>
        /// <param name="ymin"></param>
        /// <param name="ymax"></param>
        /// <param name="y2min"></param>
        /// <param name="y2max"></param>
        public void AxisRange(double xmin = double.NaN, double xmax = double.NaN, double ymin = double.NaN, double ymax = double.NaN, double y2min = double.NaN, double y2max = double.NaN)
        {
            // The data range is taken first, and this may bind the chart. It supplies any limit
            // passed as NaN and also serves as the fallback for invalid pairs.
            var range = GetChartRange();

            // Use chart’s range for NaN inputs
            if (double.IsNaN(xmin)) xmin = range.XMin;
            if (double.IsNaN(xmax)) xmax = range.XMax;
            if (double.IsNaN(ymin)) ymin = range.YMin;
            if (double.IsNaN(ymax)) ymax = range.YMax;
            if (double.IsNaN(y2min)) y2min = range.Y2Min;
            if (double.IsNaN(y2max)) y2max = range.Y2Max;

            // Guard against invalid ranges
            if (xmin >= xmax)
            {
                xmin = range.XMin;
                xmax = range.XMax;
                if (xmin >= xmax) { xmax = xmin + 1; xmin = xmin - 1; }
            }
            if (ymin >= ymax)
            {
                ymin = range.YMin;
                ymax = range.YMax;
                if (ymin >= ymax) { ymax = ymin + 1; ymin = ymin - 1; }
            }

            if (y2min >= y2max)
            {
                y2min = range.Y2Min;
                y2max = range.Y2Max;
                if (y2min >= y2max) { y2max = y2min + 1; y2min = y2min - 1; }
            }

            // Apply the ranges of plot
            Cht.ChartAreas[0].AxisX.Minimum = xmin;
            Cht.ChartAreas[0].AxisX.Maximum = xmax;
            Cht.ChartAreas[0].AxisY.Minimum = ymin;
            Cht.ChartAreas[0].AxisY.Maximum = ymax;

            // The secondary Y limits are applied only when that axis is enabled. When it is not,
            // the values worked out above are dropped.
            if (Cht.ChartAreas[0].AxisY2.Enabled == AxisEnabled.True)
            {
                Cht.ChartAreas[0].AxisY2.Minimum = y2min;
                Cht.ChartAreas[0].AxisY2.Maximum = y2max;
            }

            Cht.Invalidate();
        }

        /// <summary>
        /// Overload for time-based X axes. Dates are stored as OLE Automation day numbers, which is
        /// how the chart keeps DateTime X values. Only the limits that are passed are applied, and
        /// no range checks are made.
        /// </summary>
        public void AxisRange(DateTime? xmin = null, DateTime? xmax = null, double? ymin = null, double? ymax = null, double? y2min = null, double? y2max = null)
        {
            if (xmin != null)
                Cht.ChartAreas[0].AxisX.Minimum = ((DateTime)xmin).ToOADate();
            if (xmax != null)
                Cht.ChartAreas[0].AxisX.Maximum = ((DateTime)xmax).ToOADate();

            if (ymin != null)
                Cht.ChartAreas[0].AxisY.Minimum = (double)ymin;
            if (ymax != null)
                Cht.ChartAreas[0].AxisY.Maximum = (double)ymax;
            if (y2min != null)
                Cht.ChartAreas[0].AxisY2.Minimum = (double)y2min;
            if (y2max != null)
                Cht.ChartAreas[0].AxisY2.Maximum = (double)y2max;

            Cht.Invalidate();
        }

        /// <summary>
        /// With no selection the channel's configured slot is used, in the unit asked for (or the
        /// configured unit when uom is null).
        /// </summary>
        public void DisplayCal(ComboBox cmb, clsDMS dms, int ch = 1, clsUOM.E_UOM? uom = null)
        {
            // The no-selection case passes slot 0, which the next overload turns into the
            // configured slot.
            if (cmb.SelectedIndex < 0)
            {
                DisplayCal(dms, ch, 0, uom);
                return;
            }

            // The configured slot is the starting value, and a selected calibration table replaces
            // it.
            int slot = dms.C.getKVI(E_Key.calTable, ch);
            if (cmb.SelectedItem != null)
                slot = ((clsDMS.clsCalTable)cmb.SelectedItem).Slot;
            DisplayCal(dms, ch, slot, uom);
        }

        /// <summary>
        /// ch is 1-based and indexes the per-channel table dictionaries. Slot 0 means the channel's
        /// configured slot. A slot missing from the dictionary gives a null table, which the last
        /// overload shows as an empty chart. A null dms clears the chart and resets the axes.
        /// </summary>
        public void DisplayCal(clsDMS dms, int ch = 1, int slot = 0, clsUOM.E_UOM? uom = null)
        {
            if (dms == null)
            {
                ClearChart();
                return;
            }
            if (slot == 0)
                slot = dms.C.getKVI(E_Key.calTable, ch);
            if (!dms.dCalTablesA[ch - 1].TryGetValue(slot, out var calTbl))
                calTbl = null;

            // With no unit given, the stored unit setting is used, with mm passed as the default.
            if (uom == null)
                uom = dms.C.getKVuom(E_Key.uom, clsUOM.E_UOM.mm);

            DisplayCal(calTbl, (clsUOM.E_UOM)uom);
        }

        /// <summary>
        /// Binds the table's data to the chart: Signal is drawn on the primary Y axis and SNR on
        /// the secondary Y axis, against Distance. Each optional control that is passed is filled
        /// with the matching table field.
        /// </summary>
        public void DisplayCal(clsDMS.clsCalTable calTbl, clsUOM.E_UOM uom, Control txtGain = null,
            Control txtRCgain = null, Control txtSlot = null, Control txtDescr = null, Control txtCh = null)
        {
            if (calTbl == null || calTbl.Pnts == null)
            {
                clsDMS.clsCalTable cal = new clsDMS.clsCalTable();
                cal.toDT(uom);
                Cht.DataSource = null;
                Cht.Series.Clear();
                return;
            }

            // toDT builds the table's Dt in the chosen unit. It must run before Dt becomes the
            // DataSource so the Distance, Signal and SNR columns hold the values for that unit.
            calTbl.toDT(uom);

            Cht.Series.Clear();
            Cht.DataSource = calTbl.Dt;

            Series seriesSig = clsChart.TemplateCal("Signal", Util.Colors.Red, ChartDashStyle.Solid);
            seriesSig.YValueMembers = "Signal";
            Series seriesSNR = clsChart.TemplateCal("SNR", Util.Colors.Green, ChartDashStyle.Solid);
            seriesSNR.YValueMembers = "SNR";

            Cht.Series.Add(seriesSig);
            Cht.Series.Add(seriesSNR);
            Cht.ChartAreas[0].AxisY.Title = "Signal";
            Cht.ChartAreas[0].AxisY.TitleForeColor = Util.Colors.Red;
            // The secondary axis is enabled before AxisRange runs, because AxisRange applies the
            // 0..255 limits to it only when it is enabled.
            Cht.ChartAreas[0].AxisY2.Enabled = AxisEnabled.True;
            Cht.ChartAreas[0].AxisY2.Title = "SNR";
            Cht.ChartAreas[0].AxisY2.TitleForeColor = Util.Colors.Green;
            Cht.ChartAreas[0].AxisY2.MajorGrid.Enabled = false;
            seriesSNR.YAxisType = AxisType.Secondary;

            // X starts at 0 and ends at the largest distance found, Y runs from 0 to the largest
            // signal, and SNR is fixed at 0..255.
            AxisRange(0, double.NaN, 0, double.NaN, 0, 255);
            Cht.DataBind();

            if (txtGain != null)
                txtGain.Text = calTbl.Gain.ToString();
            if (txtRCgain != null)
                txtRCgain.Text = calTbl.RCgain.ToString();
            if (txtSlot != null)
                txtSlot.Text = calTbl.Slot.ToString();
            if (txtDescr != null)
                txtDescr.Text = calTbl.Descr;
            if (txtCh != null)
                txtCh.Text = calTbl.Channel.ToString();

            return;
        }

        #region Display

        /// <summary>
        /// Plots each confirmation error against its distance, with dashed lines at plus and minus
        /// the tolerance. Channel numbers below 1 are treated as channel 1.
        /// </summary>
        public void DisplayConfirm(clsDMS dms, int ch, clsUOM.DistUOM minMax, clsUOM.E_UOM uom)
        {
            if (ch < 1)
                ch = 1;
            int ch0 = ch - 1;

            Cht.DataSource = null;
            Series sLinErr = clsChart.TemplateCal("Confirm", Util.Colors.Red, ChartDashStyle.Solid);
            Series sMin = clsChart.TemplateCal("Min", Util.Colors.Red, ChartDashStyle.Dash);
            Series sMax = clsChart.TemplateCal("Max", Util.Colors.Red, ChartDashStyle.Dash);

            // Hiding the markers leaves the tolerance lines as plain dashes.
            sMax.MarkerSize = 0;
            sMin.MarkerSize = 0;

            double x = 0;

            // The error list sets the point count, and lstDist is read at the same index, so it
            // must have at least as many entries.
            for (int d = 0; d < dms.CalNewA[ch0].lstConfirmErr.Count; d++)
            {
                x = dms.CalNewA[ch0].lstDist[d].ToDbl(uom);
                sLinErr.Points.AddXY(x, dms.CalNewA[ch0].lstConfirmErr[d].ToDbl(uom));
                sMin.Points.AddXY(x, -1 * minMax.ToDbl(uom));
                sMax.Points.AddXY(x, minMax.ToDbl(uom));
            }

            Cht.Series.Clear();
            Cht.Series.Add(sLinErr);
            Cht.Series.Add(sMax);
            Cht.Series.Add(sMin);

            Cht.ChartAreas[0].AxisY.Title = "Confirm";
            Cht.ChartAreas[0].AxisY2.Enabled = AxisEnabled.False;

            // Y is set to twice the tolerance on each side. For example, a tolerance of 0.05 gives
            // -0.1..0.1, so the limit lines sit halfway to the edges.
            AxisRange(0, double.NaN, minMax.ToDbl(uom) * -2, minMax.ToDbl(uom) * 2);
            Cht.DataBind();
        }

        /// <summary>
        /// Plots one value per history sample. X is the sample's position in the queue (0, 1, 2,
        /// and so on) and Y is the field chosen by eDis. Distances are converted into the stored
        /// unit setting.
        /// </summary>
        public void DisplayHistory(clsDMS dms, E_Display eDis, int ch = 1)
        {
            // The channel number is changed to a 0-based index into chA.
            ch--;
            // These start reversed (max above min), so AxisRange's guard replaces them with the
            // range of the plotted series.
            double ymin = double.MaxValue;
            double ymax = double.MinValue;

            Series series = null;
            int pos = 0;

            clsUOM.E_UOM uomTimer = dms.C.getKVuom(E_Key.uom, clsUOM.E_UOM.mm);

            switch (eDis)
            {
                case E_Display.Signal:
                    series = clsChart.TemplateScope("signal", Util.Colors.Black);
                    foreach (var v in dms.qThistory)
                        series.Points.AddXY(pos++, v.chA[ch].signal);
                    break;

                case E_Display.DistN:
                    series = clsChart.TemplateScope("DistN", Util.Colors.Black);
                    foreach (var v in dms.qThistory)
                        series.Points.AddXY(pos++, v.chA[ch].distnC.ToDbl(uomTimer));
                    break;

                case E_Display.DistF:
                    series = clsChart.TemplateScope("DistF", Util.Colors.Black);
                    foreach (var v in dms.qThistory)
                        series.Points.AddXY(pos++, v.chA[ch].distfC.ToDbl(uomTimer));
                    break;

                case E_Display.Temp:
                    series = clsChart.TemplateScope("Temp", Util.Colors.Black);
                    foreach (var v in dms.qThistory)
                        series.Points.AddXY(pos++, v.temp);
                    break;

                case E_Display.SNR:
                    series = clsChart.TemplateScope("SNR", Util.Colors.Black);
                    foreach (var v in dms.qThistory)
                        series.Points.AddXY(pos++, (double)v.chA[ch].snr);
                    break;

                case E_Display.SNRp:
                    series = clsChart.TemplateScope("SNR%", Util.Colors.Black);
                    foreach (var v in dms.qThistory)
                        series.Points.AddXY(pos++, v.chA[ch].snrpC);
                    break;
            }

            // If no case matched, series stays null: the chart is left empty and the axis title is
            // blank.
            Cht.Series.Clear();
            Cht.ChartAreas[0].AxisY.Title = series?.Name ?? "";
            Cht.ChartAreas[0].AxisY2.Enabled = AxisEnabled.False;
            if (series != null)
                AddSeries(series);

            AxisRange(0, double.NaN, ymin, ymax);

        }

        #endregion Display

        /// <summary>
        /// Adds a series only if it has at least one point and a non-empty name. Points are placed
        /// by their X values rather than by their index.
        /// </summary>
        public void AddSeries(Series ser)
        {
            if (ser == null)
                return;

            ser.IsXValueIndexed = false;
            if (ser.Points.Count() < 1)
                return;
            if (ser.Name == "")
                return;
            Cht.Series.Add(ser);
        }

        /// <summary>
        /// Each element goes through the single-series checks, so null or empty entries are skipped
        /// one by one.
        /// </summary>
        public void AddSeries(Series[] serA)
        {
            if (serA == null)
                return;

            foreach (var s in serA)
                AddSeries(s);
        }

        /// <summary>
        /// Removes the series with the given name; if several share the name, the last one found is
        /// removed. Returns false when none matches.
        /// </summary>
        public bool DelSeries(string SerName)
        {
            Series sOld = null;
            foreach (Series s in Cht.Series)
            {
                if (s.Name == SerName)
                    sOld = s;
            }
            if (sOld == null)
                return false;
            Cht.Series.Remove(sOld);
            return true;
        }

        /// <summary>
        /// Undoes zoom steps until neither axis reports a zoom, so any number of stacked wheel or
        /// Zoom calls go back to the full axis range.
        /// </summary>
        public void ZoomFull()
        {
            while (Cht.ChartAreas[0].AxisX.ScaleView.IsZoomed)
                Cht.ChartAreas[0].AxisX.ScaleView.ZoomReset();
            while (Cht.ChartAreas[0].AxisY.ScaleView.IsZoomed)
                Cht.ChartAreas[0].AxisY.ScaleView.ZoomReset();
        }

        /// <summary>
        /// Sets the visible window directly, without the clamping or scroll-step updates that wheel
        /// zooming does.
        /// </summary>
        public void Zoom(double Xmin, double Xmax, double Ymin, double Ymax)
        {
            Cht.ChartAreas[0].AxisX.ScaleView.Zoom(Xmin, Xmax);
            Cht.ChartAreas[0].AxisY.ScaleView.Zoom(Ymin, Ymax);
        }

        /// <summary>
        /// Enlarges one point's marker to 10 to highlight it, or sets it back to 4, the template
        /// size. Returns false for an unknown series name or an index outside 0..Count-1.
        /// </summary>
        public bool CirclePnt(string SerName, int Index, bool CircleOn)
        {
            Series sOld = null;
            foreach (Series s in Cht.Series)
            {
                if (s.Name == SerName)
                    sOld = s;
            }
            if (sOld == null)
                return false;

            if (Index < 0 || Index > Cht.Series[SerName].Points.Count() - 1)
                return false;
            if (CircleOn)
                Cht.Series[SerName].Points[Index].MarkerSize = 10;
            else
                Cht.Series[SerName].Points[Index].MarkerSize = 4;

            return true;
        }


        /// <summary>
        /// Get chart axis range, type double, optional autoDataBind adds call to Cht.DataBind() if Cht.Series.Points.count < 1
        /// </summary>
        /// <param name="autoDataBind"></param>
        /// <returns>called returns [min,max],[min,max],[min,max] for axis x, y, y2</returns>
        public (double XMin, double XMax, double YMin, double YMax, double Y2Min, double Y2Max) GetChartRange(bool autoDataBind = true)
        {
            // Any series with no points triggers one DataBind, so series fed from a DataSource
            // have their points before the scan below.
            if (autoDataBind)
            {
                // Check if any series has not been bound
                bool needsBinding = false;
                foreach (var s in Cht.Series)
                {
                    if (s != null)
                    {
                        if (s.Points.Count == 0)
                        {
                            needsBinding = true;
                            break;
                        }
                    }
                }
                if (needsBinding)
                    Cht.DataBind();
            }

            // Initialize ranges to safe defaults
            double xmin = double.MaxValue;
            double xmax = double.MinValue;
            double ymin = double.MaxValue;
            double ymax = double.MinValue;
            double y2min = double.MaxValue;
            double y2max = double.MinValue;
            bool hasX = false, hasY1 = false, hasY2 = false;

            // Iterate through each series
            foreach (var s in Cht.Series)
            {
                if (s != null)
                {
                    if (s.Points.Count == 0)
                        continue;

                    // X range (always from primary axis/index)
                    double minX = s.Points.Min(p => p.XValue);
                    double maxX = s.Points.Max(p => p.XValue);
                    xmin = Math.Min(xmin, minX);
                    xmax = Math.Max(xmax, maxX);
                    hasX = true;

                    // Y range
                    if (s.YAxisType == AxisType.Primary)
                    {
                        double minY = s.Points.Min(p => p.YValues[0]);
                        double maxY = s.Points.Max(p => p.YValues[0]);
                        ymin = Math.Min(ymin, minY);
                        ymax = Math.Max(ymax, maxY);
                        hasY1 = true;
                    }
                    else if (s.YAxisType == AxisType.Secondary)
                    {
                        double minY2 = s.Points.Min(p => p.YValues[0]);
                        double maxY2 = s.Points.Max(p => p.YValues[0]);
                        y2min = Math.Min(y2min, minY2);
                        y2max = Math.Max(y2max, maxY2);
                        hasY2 = true;
                    }
                }
            }

            // An axis with no points gets 0..1. For example, a primary series with x 0..10 and y
            // 2..8 plus a secondary series with y 50..200 gives (0, 10, 2, 8, 50, 200).
            return (
                hasX ? xmin : 0.0,
                hasX ? xmax : 1.0,
                hasY1 ? ymin : 0.0,
                hasY1 ? ymax : 1.0,
                hasY2 ? y2min : 0.0,
                hasY2 ? y2max : 1.0
            );
        }

        #region mouse

        /// <summary>
        /// Moves the hidden cursors to the pointer and reads back their axis positions, which snap
        /// to the 0.001 interval. It then shows those positions in the label and focuses the chart
        /// so wheel events reach it.
        /// </summary>
        private void chart_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender == null || e == null) return;
            if (mouseMoveInProg) return;
            mouseMoveInProg = true;

            var chart = Cht;
            // Transparent cursor lines keep the cursors working as position readers without
            // drawing crosshairs.
            chart.ChartAreas[0].CursorX.LineColor = Color.Transparent;
            chart.ChartAreas[0].CursorY.LineColor = Color.Transparent;

            // An exception while placing the cursors is ignored, and the previous cursor positions
            // are then read back.
            try
            {
                chart.ChartAreas[0].CursorX.SetCursorPixelPosition(new Point(e.X, e.Y), true);
                chart.ChartAreas[0].CursorY.SetCursorPixelPosition(new Point(e.X, e.Y), true);
            }
            catch (Exception)
            {
            }

            this.MouseX = chart.ChartAreas[0].CursorX.Position;
            this.MouseY = chart.ChartAreas[0].CursorY.Position;

            string xs = this.MouseX.ToString("###,##0.000");
            string ys = this.MouseY.ToString("###,##0.000");

            lblPos.Text = "X:" + xs + "  Y:" + ys;
            // WinForms sends wheel events to the focused control, so focusing here lets
            // chart_MouseWheel fire while the pointer is over the chart.
            chart.Focus();
            mouseMoveInProg = false;
        }

        /// <summary>
        /// Copies the last pointer X, to two decimals, into the assigned box. The menu is opened by
        /// right-clicking, so this is the X where the menu was opened. The handlers below do the
        /// same for their own boxes.
        /// </summary>
        private void NearLinStart_Click(object sender, EventArgs e)
        {
            if (NearLinStart != null)
                NearLinStart.Text = this.MouseX.ToString("#,##0.00");
        }

        private void NearLinEnd_Click(object sender, EventArgs e)
        {
            if (NearLinEnd != null)
                NearLinEnd.Text = this.MouseX.ToString("#,##0.00");
        }

        private void FarLinStart_Click(object sender, EventArgs e)
        {
            if (FarLinStart != null)
                FarLinStart.Text = this.MouseX.ToString("#,##0.00");
        }

        private void FarLinEnd_Click(object sender, EventArgs e)
        {
            if (FarLinEnd != null)
                FarLinEnd.Text = this.MouseX.ToString("#,##0.00");
        }

        private void NearRegStart_Click(object sender, EventArgs e)
        {
            if (NearRegStart != null)
                NearRegStart.Text = this.MouseX.ToString("#,##0.00");
        }

        private void NearRegEnd_Click(object sender, EventArgs e)
        {
            if (NearRegEnd != null)
                NearRegEnd.Text = this.MouseX.ToString("#,##0.00");
        }

        private void FarRegStart_Click(object sender, EventArgs e)
        {
            if (FarRegStart != null)
                FarRegStart.Text = this.MouseX.ToString("#,##0.00");
        }

        private void FarRegEnd_Click(object sender, EventArgs e)
        {
            if (FarRegEnd != null)
                FarRegEnd.Text = this.MouseX.ToString("#,##0.00");
        }

        private void NearPolyStart_Click(object sender, EventArgs e)
        {
            if (NearPolyStart != null)
                NearPolyStart.Text = this.MouseX.ToString("#,##0.00");
        }

        private void NearPolyEnd_Click(object sender, EventArgs e)
        {
            if (NearPolyEnd != null)
                NearPolyEnd.Text = this.MouseX.ToString("#,##0.00");
        }

        private void FarPolyStart_Click(object sender, EventArgs e)
        {
            if (FarPolyStart != null)
                FarPolyStart.Text = this.MouseX.ToString("#,##0.00");
        }

        private void FarPolyEnd_Click(object sender, EventArgs e)
        {
            if (FarPolyEnd != null)
                FarPolyEnd.Text = this.MouseX.ToString("#,##0.00");
        }

        /// <summary>
        /// Menu action that returns both axes to their full range.
        /// </summary>
        private void Zoom100_Click(object sender, EventArgs e)
        {
            this.ZoomFull();
        }
        #endregion Set Data

        /// <summary>
        /// The grid must already have columns named Distance, Signal and SNR. Distance gets up to
        /// six significant digits, Signal six decimals and SNR a whole number.
        /// </summary>
        public static void dgvTemplateCal(DataGridView dgv)
        {
            dgv.Columns["Distance"].DefaultCellStyle.Format = "G6";
            dgv.Columns["Signal"].DefaultCellStyle.Format = "F6";
            dgv.Columns["SNR"].DefaultCellStyle.Format = "##0";
        }
    }
}
