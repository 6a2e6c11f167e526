/*
 * A panel that draws measurement scale bars over whatever its parent shows beneath it. The
 * WS_EX_TRANSPARENT style and a timer make this work: every 500 ms the timer invalidates the
 * parent's area under the panel, so the parent repaints first and the panel's background pass then
 * draws the bars. DrawScalers draws a vertical bar, a horizontal bar, or both, each LengthPixels
 * long and labelled with LengthToShow and Unit. When MainForm is set and reports a nonzero pixel
 * size, it also writes the measured length to MainForm's history.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MicroViewer
{
    internal class TransparentPanel : Panel
    {
        /// <summary>
        /// Both flags can be true at once; each one draws its own bar and label.
        /// </summary>
        internal bool HasVScaler { get; set; }
        internal bool HasHScaler { get; set; }
        /// <summary>
        /// Printed with invariant culture, then a space and Unit; a null Unit concatenates as empty
        /// text, leaving a trailing space.
        /// </summary>
        internal int LengthToShow { get; set; }
        /// <summary>
        /// Length of each bar in client pixels; zero suppresses both bars.
        /// </summary>
        internal int LengthPixels { get; set; }
        /// <summary>
        /// Optional; used only for the history log, never for drawing.
        /// </summary>
        internal Form1 MainForm { get; set; }
        internal String Unit { get; set; } = null;

        /// <summary>
        /// Repaints the bars twice a second through TickHandler, so they stay drawn over a
        /// changing picture such as live view.
        /// </summary>
        private Timer RepaintTimer = new Timer();

        public TransparentPanel()
        { 
            RepaintTimer.Interval = 500;
            // The timer starts before the panel has a parent; until one is set, InvalidateEx
            // returns without doing anything.
            RepaintTimer.Tick += TickHandler;
            RepaintTimer.Start();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // The flag is ORed into the base parameters so the styles the base class sets are
                // kept.
                CreateParams cp = base.CreateParams;
                // Enable WS_EX_TRANSPARENT, so owr control looks transparent.
                cp.ExStyle |= 0x00000020;
                return cp;
            }
        }
        protected void InvalidateEx()
        {
            if (Parent == null)
            {
                return;
            }
            // Location and Size are in the parent's client coordinates, so this rectangle is the
            // panel's own area within the parent.
            Rectangle rc = new Rectangle(Location, Size);
            // Passing true also invalidates child controls, this panel included, so the parent's
            // content underneath is refreshed before the bars are drawn again.
            Parent.Invalidate(rc, true);
        }

        /// <summary>
        /// Scale bars are drawn in the background pass, after the base painting, so a shown bar
        /// is never covered; with a transparent BackColor the base painting shows the parent.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Default background painting in design time.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                base.OnPaintBackground(e);
                return;
            }

            // The base pass comes first so the bars land on top of it; DrawScalers' return value
            // is not used.
            base.OnPaintBackground(e);
            DrawScalers(e);
        }

        /// <summary>
        /// Because base is not called, Paint event handlers attached to this panel are not raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        protected void TickHandler(object sender, EventArgs e)
        {
            InvalidateEx();
        }
        /// <summary>
        /// Returns true when at least one bar was drawn. A zero LengthPixels draws nothing.
        /// </summary>
        private bool DrawScalers(PaintEventArgs e)
        {
            // Unit is added.
            string showLengthStr = LengthToShow.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + Unit;
            bool drawn = false;

            // Draw scaler if needed.
            if (HasVScaler && LengthPixels != 0) {
                SolidBrush brush = new SolidBrush(this.ForeColor);
                Pen pen = new Pen(brush);
                Font font = new Font("Tahoma", 8);
                // The bar sits just right of the vertical text column at x 0; for example, a font
                // height of 13 puts the bar at x 15 with its ticks reaching x 18.
                int x = font.Height + 2;
                Point ptTop = new Point(x, 0);
                Point ptTopHi = new Point(x + 3, 0);
                // The bar runs down from y 0 to LengthPixels, with 3-pixel end ticks pointing
                // right.
                Point ptBottom = new Point(x, LengthPixels);
                Point ptBottomHi = new Point( x + 3, LengthPixels);
                e.Graphics.DrawLine(pen, ptTop, ptTopHi);
                e.Graphics.DrawLine(pen, ptTop, ptBottom);
                e.Graphics.DrawLine(pen, ptBottom, ptBottomHi);
                if (MainForm != null)
                {
                    // Since the top is at y 0, this is always LengthPixels.
                    string pixels = (ptBottom.Y - ptTop.Y).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    double pixelValue = MainForm.GetImagePixelSize();
                    // A zero pixel size skips the log entry but still draws the bar.
                    if (pixelValue != 0)
                    {
                        // Pixel count times pixel size, formatted with the current culture; for
                        // example, 100 pixels at 0.5 gives 50.
                        string value = ((ptBottom.Y - ptTop.Y) * pixelValue).ToString();
                        MainForm.AddHistory("DrawScalers Height(" + TabIndex + "):" + pixels + "(" + value + ")", true);
                    }
                }
                // The label starts at y 20 and runs vertically, to the left of the bar.
                e.Graphics.DrawString(showLengthStr, font, brush, 0, 20, new StringFormat { FormatFlags = StringFormatFlags.DirectionVertical });
                // Pen, brush and font are created on every paint, so they are released here.
                pen.Dispose();
                brush.Dispose();
                font.Dispose();
                drawn = true;
            }

            if (HasHScaler && LengthPixels != 0) {
                SolidBrush brush = new SolidBrush(this.ForeColor);
                Pen pen = new Pen(brush);
                Font font = new Font("Tahoma", 8);
                // The bar runs at y 5 with ticks rising to y 2; the label starts at x 20, one
                // pixel below the bar.
                int y = 5;
                Point ptLeft = new Point(0, y);
                Point ptLeftHi = new Point(0, y - 3);
                Point ptRight = new Point(LengthPixels, y);
                Point ptRightHi = new Point(LengthPixels, y - 3);
                e.Graphics.DrawLine(pen, ptLeft, ptLeftHi);
                e.Graphics.DrawLine(pen, ptLeft, ptRight);
                e.Graphics.DrawLine(pen, ptRight, ptRightHi);
                if (MainForm != null)
                {
                    string pixels = (ptRight.X - ptLeft.X).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    double pixelValue = MainForm.GetImagePixelSize();
                    if (pixelValue != 0)
                    {
                        string value = ((ptRight.X - ptLeft.X) * pixelValue).ToString();
                        MainForm.AddHistory("DrawScalers Width(" + TabIndex + "):" + pixels + "(" + value + ")", true);
                    }
                }
                e.Graphics.DrawString(showLengthStr, font, brush, 20, y + 1);
                pen.Dispose();
                brush.Dispose();
                font.Dispose();
                drawn = true;
            }

            return drawn;
        }
    }
}
