/*
 * Checks the chart wrapper that X_getTagCht hands out for a WinForms Chart: calibration curves,
 * with signal against distance and SNR on a second axis; confirmation errors against limits;
 * reading history; series and axis ranges; mouse-wheel zoom; and the calibration-scan context
 * menu. Each test instance builds a 400 by 300 chart with one area and one legend on a shown form.
 * Dispose closes that form and drains the messages left behind. All chart work, construction and
 * disposal included, runs through UI.Run.
 */
using System.Windows.Forms.DataVisualization.Charting;
using SelleLin;
using static SelleLin.clsDMS;
using static SelleLin.clsUOM;

namespace Tests;

/// <summary>clsChart through X_getTagCht on a chart laid out as the programs' forms have it.</summary>
public class ChartTests : IDisposable
{
    /// <summary>
    /// Both fields are assigned inside the constructor's UI.Run lambda, hence the null-forgiving
    /// initialisers.
    /// </summary>
    Form form = null!;
    Chart cht = null!;

    /// <summary>
    /// The zoom test's mouse coordinates rely on the 400 by 300 pixel size: x 100 is a quarter of
    /// the width and y 150 is half the height.
    /// </summary>
    public ChartTests() => UI.Run(() =>
    {
        form = new Form();
        cht = new Chart { Size = new Size(400, 300) };
        cht.ChartAreas.Add(new ChartArea("ChartArea1"));
        cht.Legends.Add(new Legend("Legend1"));
        form.Controls.Add(cht);
        form.Show();
    });

    public void Dispose()
    {
        UI.Run(() => form.Close());
        // Draining here keeps messages raised by one test out of the next test's checks.
        UI.TakeMessages();
    }

    [Fact]
    public void DisplayCal_BindsSignalAndSnr_InTheUnitAskedFor()
    {
        UI.Run(() =>
        {
            var c = cht.X_getTagCht();
            // Repeated calls on the same chart must give back the same wrapper object.
            Assert.Same(c, cht.X_getTagCht());
            var dms = Fixtures.Dms();
            var cmb = new ComboBox();
            c.DisplayCal(cmb, dms, 1, E_UOM.mI);              // nothing selected: configured slot, unit asked for
            Assert.Equal(new[] { "Signal", "SNR" }, cht.Series.Select(s => s.Name));
            // The fixture's third point lies at 20 mm, so asked for in mI it lands at 20 / 0.0254
            // ≈ 787.4, with its signal of 0.9 unchanged.
            Assert.Equal(20 / 0.0254, cht.Series["Signal"].Points[2].XValue, 6);
            Assert.Equal(0.9, cht.Series["Signal"].Points[2].YValues[0], 6);
            Assert.Equal(AxisType.Secondary, cht.Series["SNR"].YAxisType);
            // SNR sits on the secondary Y axis, fixed at 0..255, while the primary axis tops out
            // at the largest signal, 0.9.
            Assert.Equal(255, cht.ChartAreas[0].AxisY2.Maximum);
            Assert.Equal(0.9, cht.ChartAreas[0].AxisY.Maximum, 6);
            // Filling the combo box selects a slot for channel 1, so the next call takes its table
            // from the selection rather than the configured slot.
            dms.CalTablesToComboBox(cmb, 1);
            var txt = new TextBox();
            c.DisplayCal(cmb, dms);                           // selected slot, configured unit
            // Without a unit argument the configured unit applies, which puts the same point back
            // at 20.
            Assert.Equal(20, cht.Series["Signal"].Points[2].XValue, 6);
            // The single-point overload fills the first text box, here with 7 in mm; the four null
            // arguments leave the other boxes out.
            c.DisplayCal(dms.dCalTablesA[0][2], E_UOM.mm, txt, null, null, null, null);
            Assert.Equal("7", txt.Text);
            c.DisplayCal(dms, 1, 3);                          // empty slot: empty chart
            Assert.Empty(cht.Series);
            // A null session clears every series and leaves the X axis at its empty 0..1 range.
            c.DisplayCal((clsDMS)null!);
            Assert.Empty(cht.Series);
            Assert.Equal(1, cht.ChartAreas[0].AxisX.Maximum);
        });
    }

    [Fact]
    public void DisplayConfirmAndHistory()
    {
        UI.Run(() =>
        {
            var c = cht.X_getTagCht();
            var dms = Fixtures.Dms();
            var calNew = new clsCalNew();
            calNew.lstDist.AddRange(new[] { new DistUOM(1, E_UOM.mm), new DistUOM(2, E_UOM.mm) });
            calNew.lstConfirmErr.AddRange(new[] { new DistUOM(0.1, E_UOM.mm), new DistUOM(-0.2, E_UOM.mm) });
            dms.CalNewA = [calNew];
            // Two confirm errors, 0.1 and -0.2 mm at 1 and 2 mm, are shown against a ±0.5 mm
            // limit. The chart gets the error series plus Max and Min lines, and the expected Y
            // axis runs from -1 to 1.
            c.DisplayConfirm(dms, 0, new DistUOM(0.5, E_UOM.mm), E_UOM.mm);
            Assert.Equal(new[] { "Confirm", "Max", "Min" }, cht.Series.Select(s => s.Name));
            Assert.Equal(-0.2, cht.Series["Confirm"].Points[1].YValues[0], 6);
            Assert.Equal(-1, cht.ChartAreas[0].AxisY.Minimum, 6);
            Assert.Equal(1, cht.ChartAreas[0].AxisY.Maximum, 6);

            for (int i = 0; i < 3; i++)
            {
                // Sample i carries temperature 20 + i and, on the second channel, values that grow
                // with i, so the last sample (i = 2) holds every maximum: signal 0.2, near 2 mm,
                // far 4 mm, SNR 20 and SNR percent 52.
                var t = new clsT { temp = 20 + i };
                t.chA[1].signal = 0.1 * i;
                t.chA[1].snr = 10 * i;
                t.chA[1].snrpC = 50 + i;
                t.chA[1].distnC = new DistUOM(i, E_UOM.mm);
                t.chA[1].distfC = new DistUOM(2 * i, E_UOM.mm);
                dms.qThistory.Enqueue(t);
            }
            var expect = new Dictionary<clsChart.E_Display, double>
            {
                [clsChart.E_Display.Signal] = 0.2, [clsChart.E_Display.DistN] = 2, [clsChart.E_Display.DistF] = 4,
                [clsChart.E_Display.Temp] = 22, [clsChart.E_Display.SNR] = 20, [clsChart.E_Display.SNRp] = 52,
            };
            foreach (var kv in expect)
            {
                // Channel 2 reads chA[1], where the samples were filled. Each view is one series
                // of three points, and its Y maximum lands on the last value.
                c.DisplayHistory(dms, kv.Key, 2);
                var s = cht.Series.Single();
                Assert.Equal(3, s.Points.Count);
                Assert.Equal(kv.Value, s.Points[2].YValues[0], 6);
                Assert.Equal(kv.Value, cht.ChartAreas[0].AxisY.Maximum, 6);
            }
            dms.qThistory.X_Clear();
            // With the history queue emptied, the call with the default channel draws nothing.
            c.DisplayHistory(dms, clsChart.E_Display.Signal);
            Assert.Empty(cht.Series);
        });
    }

    [Fact]
    public void Series_AxisRange_ZoomAndRange()
    {
        UI.Run(() =>
        {
            var c = cht.X_getTagCht();
            var s = clsChart.TemplateScope("a", Color.Red);
            s.Points.AddXY(0, 5);
            s.Points.AddXY(100, 5);
            // Of the three series only "a" is kept; the one with no points and the null entry are
            // dropped.
            c.AddSeries(new[] { s, clsChart.TemplateScope("empty", Color.Red), null! });
            Assert.Equal(new[] { "a" }, cht.Series.Select(x => x.Name));
            // The first four values are the data's X and Y extremes, 0..100 and 5..5; the last two
            // are 0 and 1 here.
            Assert.Equal((0.0, 100.0, 5.0, 5.0, 0.0, 1.0), c.GetChartRange());

            c.AxisRange(double.NaN);                          // NaN: data range; flat Y widened by 1
            Assert.Equal(new[] { 0.0, 100, 4, 6 }, new[] { cht.ChartAreas[0].AxisX.Minimum, cht.ChartAreas[0].AxisX.Maximum, cht.ChartAreas[0].AxisY.Minimum, cht.ChartAreas[0].AxisY.Maximum });
            c.AxisRange(50, 10, 0, 10);                        // reversed X falls back to the data
            Assert.Equal(0, cht.ChartAreas[0].AxisX.Minimum);
            Assert.Equal(100, cht.ChartAreas[0].AxisX.Maximum);

            // Index 1 exists, so that point is circled with marker size 10. Index 2 is past the
            // end and series "b" does not exist, so both of those calls report false.
            Assert.True(c.CirclePnt("a", 1, true));
            Assert.Equal(10, s.Points[1].MarkerSize);
            Assert.False(c.CirclePnt("a", 2, true));
            Assert.False(c.CirclePnt("b", 0, true));

            // the mouse at a quarter of the width (x 25), then one wheel notch in: 10% less span,
            // the point under the mouse keeps its place
            UI.Call(c, "chart_MouseMove", cht, new MouseEventArgs(MouseButtons.None, 0, 100, 150, 0));
            // The span of 100 shrinks by 10% to 90, and keeping x 25 at a quarter of the view
            // gives position 25 − 0.25 × 90 = 2.5. On Y the 0..10 range shrinks to 9 around 5 at
            // half height, giving 5 − 0.5 × 9 = 0.5.
            UI.Call(c, "chart_MouseWheel", cht, new MouseEventArgs(MouseButtons.None, 0, 100, 150, SystemInformation.MouseWheelScrollDelta));
            Assert.True(cht.ChartAreas[0].AxisX.ScaleView.IsZoomed);
            Assert.Equal(2.5, cht.ChartAreas[0].AxisX.ScaleView.Position, 3);
            Assert.Equal(90, cht.ChartAreas[0].AxisX.ScaleView.Size, 3);
            Assert.Equal(0.5, cht.ChartAreas[0].AxisY.ScaleView.Position, 3);   // Y 0..10, focus 5
            // ZoomFull must undo an explicit zoom as well as the wheel zoom, on both axes.
            c.Zoom(10, 20, 1, 2);
            c.ZoomFull();
            Assert.False(cht.ChartAreas[0].AxisX.ScaleView.IsZoomed);
            Assert.False(cht.ChartAreas[0].AxisY.ScaleView.IsZoomed);

            // Removing works once; the second attempt finds no series named "a".
            Assert.True(c.DelSeries("a"));
            Assert.False(c.DelSeries("a"));
            c.ClearChart();
            // After clearing, the range falls back to 0..1 on every axis.
            Assert.Equal((0.0, 1.0, 0.0, 1.0, 0.0, 1.0), c.GetChartRange());
        });
    }

    [Fact]
    public void CalScanMenu_CopiesCursorXIntoTheAssignedBoxes()
    {
        UI.Run(() =>
        {
            // Asking for the calScan menu builds a context menu whose entries copy the cursor X
            // into the assigned boxes.
            var c = cht.X_getTagCht(clsChart.E_ContextMenu.calScan);
            var near = new TextBox();
            var farEnd = new TextBox();
            // Only two of the target boxes are assigned, and the later click must fill both.
            c.NearLinStart = near;
            c.FarPolyEnd = farEnd;
            cht.ChartAreas[0].AxisX.Maximum = 5000;
            cht.ChartAreas[0].CursorX.Position = 1234.5678;
            // The mouse move far outside the plot comes before the menu is read, and the menu's
            // last item must be the zoom reset.
            UI.Call(c, "chart_MouseMove", cht, new MouseEventArgs(MouseButtons.None, 0, -1000, -1000, 0));
            var items = cht.ContextMenuStrip.Items;
            Assert.Equal("zoom 100%", items[items.Count - 1].Text);
            // The first item is clicked, then the fourth entry under the seventh item, and both
            // boxes are expected to hold the cursor position.
            items[0].PerformClick();
            ((ToolStripMenuItem)items[6]).DropDownItems[3].PerformClick();
            // The expected text is formatted with the current culture, so the check matches
            // whether the machine writes 1,234.57 or 1.234,57.
            Assert.Equal(1234.5678.ToString("#,##0.00"), near.Text);
            Assert.Equal(near.Text, farEnd.Text);
        });
    }
}
