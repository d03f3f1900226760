/*
 * Four WinForms subclasses of ProgressBar and TrackBar. ProgressBarX2 and ProgressBarX1 call
 * uxtheme's SetWindowTheme on their window once its handle exists. ProgressBarX2 also repaints
 * when position or range messages arrive and, after the base has handled two window messages,
 * draws its Value as centered text over a one-pixel black offset copy. ProgressBarX1 routes Value
 * assignments through Util.Coerce with Minimum and Maximum, TrackBarExtended copies its value into
 * an optional TextBox, and BasicProgressBar paints its own bar filled in proportion to Value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace SelleLin {
    //ProgressBarX2

    public class ProgressBarX2 : ProgressBar {
        /// <summary>
        /// Even when true, no text is drawn in Marquee style.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        public bool ShowValueText { get; set; } = true;
        /// <summary>
        /// Passed to string.Format with Value as the only argument, so "{0}%" with Value 40 shows
        /// 40%.
        /// </summary>
        [Browsable(true)]
        [DefaultValue("{0}")]
        public string ValueTextFormat { get; set; } = "{0}";

        /// <summary>
        /// The base call runs first so Handle is valid for the theme call; in the designer that
        /// call is skipped.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;
            NativeMethods.SetWindowTheme(this.Handle, "", "");
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            this.Invalidate(); // repaint text with new font metrics
        }
        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            this.Invalidate();
        }


        protected override void WndProc(ref Message m) {
            // The base handles the message first, so position and range are already updated when
            // Invalidate and the text drawing below run.
            base.WndProc(ref m);

            // messages: 0x0400=WM_USER, ProgressBar uses: PBM_SETPOS (0x402), PBM_DELTAPOS (0x403), PBM_SETRANGE32 (0x406)
            if (m.Msg == 0x0402 || m.Msg == 0x0403 || m.Msg == 0x0406) 
                this.Invalidate();
           
            
            // Because this runs after the base has processed 0x000F or 0x318, the text lands on
            // top of what the base just drew rather than under it.
            if (m.Msg == 0x000F || m.Msg == 0x318) 
                if (ShowValueText && Style != ProgressBarStyle.Marquee)
                    DrawCenteredValueText();

        }

        /// <summary>
        /// Draws through Graphics.FromHwnd on the control's own handle rather than a paint event's
        /// Graphics, reading Value at the moment of drawing.
        /// </summary>
        private void DrawCenteredValueText() {
            // Graphics.FromHwnd needs a live handle, so nothing is drawn before one is created.
            if (!this.IsHandleCreated) return;

            // A placeholder index above {0} in ValueTextFormat makes string.Format throw here,
            // during message handling.
            string valueText = string.Format(this.ValueTextFormat, this.Value);

            Rectangle rect = this.ClientRectangle;

            var textColor = this.ForeColor;
            // Draw into the control's window so we can paint "over" its notch area too

            using var g = Graphics.FromHwnd(this.Handle);

            var flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;


            // The shadow copy is offset one pixel right and down at the same size and is drawn
            // first, so the ForeColor text covers all but its edge.
            Rectangle shadowRect = new Rectangle(rect.X + 1, rect.Y + 1, rect.Width, rect.Height);
            TextRenderer.DrawText(g, valueText, this.Font, shadowRect, Color.Black, flags); 
            TextRenderer.DrawText(g, valueText, this.Font, rect, textColor, flags); // no background needed

        }

        // Native theme disabler
        static class NativeMethods {
            [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
            public static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);
        }
    }

    //ProgressBar

    public class ProgressBarX1 : ProgressBar {
        /// <summary>
        /// Hidden keeps the designer from writing Value into generated code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new int Value {
            get => base.Value;
            set => base.Value = Util.Coerce(value, base.Minimum, base.Maximum); // keeps the value within range
        }

        /// <summary>
        /// Unlike ProgressBarX2, this also runs in the designer.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            NativeMethods.SetWindowTheme(this.Handle, "", "");
        }

        static class NativeMethods {
            [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
            public static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);
        }
    }

    //TrackBar

    public class TrackBarExtended : TrackBar {
        /// <summary>
        /// Null means no mirroring; when set, it gets the text of each new value.
        /// </summary>
        public TextBox Txt;

        public TrackBarExtended() {
            ValueChanged += TrackBarExtended_ValueChanged;
        }

        private void TrackBarExtended_ValueChanged(object sender, EventArgs e) {
            // One-way: edits in the TextBox are not read back into Value here.
            if (Txt != null) Txt.Text = Value.ToString();
        }

    }

    //ProgressBarSimple

    public class BasicProgressBar : ProgressBar {
        public BasicProgressBar() {
            // UserPaint makes OnPaint below responsible for drawing the whole control.
            SetStyle(ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(PaintEventArgs e) {
            Rectangle rec = ClientRectangle;
            Graphics g = e.Graphics;

            // The themed trough covers the full client area before the inset fill is drawn.
            ProgressBarRenderer.DrawHorizontalBar(g, rec);

            // Shrinks each side by 3 pixels, so the fill area is 6 pixels narrower and shorter
            // than the control.
            rec.Inflate(-3, -3);
            if (this.Value > this.Minimum) {
                // Value is above Minimum here and cannot exceed Maximum, so the range is nonzero.
                // Value 30 of Minimum 0 and Maximum 120 fills a quarter of the inset width.
                float percent = (float)(this.Value - this.Minimum) / (this.Maximum - this.Minimum);
                // The cast truncates toward zero: an inset width of 94 at a quarter gives 23
                // pixels.
                int width = (int)(rec.Width * percent);
                Rectangle rc = new(rec.X, rec.Y, width, rec.Height);
                // The brush is disposed when the if block ends.
                using var brush = new SolidBrush(this.ForeColor);
                g.FillRectangle(brush, rc);
            }
        }
    }
}
