/*
 * Button whose right 16-pixel strip acts as a drop-down. A left press in that strip opens
 * SplitMenuStrip and skips the base mouse handling, so no Click fires. Presses elsewhere behave
 * like an ordinary button. When no menu is set, the strip is not drawn and the whole face is an
 * ordinary button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// A button with a drop-down part on its right edge: a click there opens SplitMenuStrip under
    /// the button, a click anywhere else is an ordinary Click.
    /// </summary>
    public class SplitButton : Button
    {
        private const int SplitWidth = 16;

        public ContextMenuStrip SplitMenuStrip { get; set; }

        private Rectangle SplitRectangle
        {
            get { return new Rectangle(ClientSize.Width - SplitWidth, 0, SplitWidth, ClientSize.Height); }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The menu opens on the press and not the release. It appears at the button's
            // bottom-left corner.
            if (SplitMenuStrip != null && e.Button == MouseButtons.Left && SplitRectangle.Contains(e.Location))
            {
                // Returning here without calling the base method keeps the button from showing as
                // pressed.
                SplitMenuStrip.Show(this, new Point(0, Height));
                return;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The matching release in the strip is also swallowed, so the button raises no Click
            // for it.
            if (SplitMenuStrip != null && e.Button == MouseButtons.Left && SplitRectangle.Contains(e.Location))
            {
                return;
            }
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (SplitMenuStrip == null)
            {
                return;
            }
            Rectangle split = SplitRectangle;
            Color color = Enabled ? ForeColor : SystemColors.GrayText;
            using (Pen pen = new Pen(SystemColors.ControlDark))
            {
                // The divider is inset 4 pixels from the top and 5 from the bottom of the strip.
                pevent.Graphics.DrawLine(pen, split.Left, split.Top + 4, split.Left, split.Bottom - 5);
            }
            int cx = split.Left + split.Width / 2;
            int cy = split.Top + split.Height / 2;
            // For a 100×24 button the strip starts at x 84, the centre is (92, 12), and the
            // triangle points are (89,11), (96,11) and (92,15).
            Point[] arrow = { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) };
            using (SolidBrush brush = new SolidBrush(color))
            {
                pevent.Graphics.FillPolygon(brush, arrow);
            }
        }
    }
}
