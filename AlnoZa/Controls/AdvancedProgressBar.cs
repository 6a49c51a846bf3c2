/*
 * Owner-drawn WinForms progress bar that paints itself in layers. The background fills the
 * outline, the filled part is clipped to that same outline, the border is drawn on top, and the
 * percentage text comes last. Every property setter stores its value and invalidates, so any
 * change takes effect on the next paint. Position is not clamped when stored; the clamping happens
 * only while painting, which keeps the raw value readable. ShapePath supplies the outline for
 * background, clip and border alike, and FillBrush picks a solid or gradient brush for the filled
 * part.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// A painted progress bar: Position (0 to 100) of the width is filled on a
    /// ProgressBarBackColor ground, in Color1 or, with FillingType.Gradient, from Color1 to Color2
    /// along GradientMethod. The shape is a plain or rounded rectangle with an optional border;
    /// PercentDisplay writes the percentage in the middle.
    /// </summary>
    public class AdvancedProgressBar : Control
    {
        public enum FillingType { Normal, Gradient }

        public enum FillDirection { Horizontal, Vertical }

        public enum ProgressBarShape { Rectangle, RoundedRectangle }

        private int position;
        private Color borderColor = Color.Black;
        private bool borderDisplay = true;
        private int borderSize = 1;
        private Color color1 = Color.Green;
        private Color color2 = Color.Green;
        private FillingType fillingMethod = FillingType.Normal;
        private FillDirection gradientMethod = FillDirection.Horizontal;
        private bool percentDisplay;
        private Color progressBarBackColor = Color.White;
        private ProgressBarShape shape = ProgressBarShape.Rectangle;

        public AdvancedProgressBar()
        {
            // Double-buffered user painting avoids flicker, and ResizeRedraw repaints the whole
            // bar when its size changes.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>The progress in percent; values outside 0 to 100 are drawn as 0 or 100.</summary>
        public int Position
        {
            get { return position; }
            set { position = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        public bool BorderDisplay
        {
            get { return borderDisplay; }
            set { borderDisplay = value; Invalidate(); }
        }

        public int BorderSize
        {
            get { return borderSize; }
            set { borderSize = value; Invalidate(); }
        }

        public Color Color1
        {
            get { return color1; }
            set { color1 = value; Invalidate(); }
        }

        public Color Color2
        {
            get { return color2; }
            set { color2 = value; Invalidate(); }
        }

        public FillingType FillingMethod
        {
            get { return fillingMethod; }
            set { fillingMethod = value; Invalidate(); }
        }

        public FillDirection GradientMethod
        {
            get { return gradientMethod; }
            set { gradientMethod = value; Invalidate(); }
        }

        public bool PercentDisplay
        {
            get { return percentDisplay; }
            set { percentDisplay = value; Invalidate(); }
        }

        public Color ProgressBarBackColor
        {
            get { return progressBarBackColor; }
            set { progressBarBackColor = value; Invalidate(); }
        }

        public ProgressBarShape Shape
        {
            get { return shape; }
            set { shape = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The right and bottom edges are pulled in by one pixel so the border path stays
            // inside the client area. A control smaller than 2×2 paints nothing.
            Rectangle bounds = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }

            using (GraphicsPath outline = ShapePath(bounds))
            {
                using (SolidBrush back = new SolidBrush(progressBarBackColor))
                {
                    g.FillPath(back, outline);
                }

                int percent = Math.Max(0, Math.Min(100, position));
                // Integer arithmetic truncates the width. For example, a 200-pixel control has a
                // bounds width of 199, so Position 50 gives 199*50/100 = 99 pixels, and Position
                // 150 is clamped to 100 and fills all 199.
                int filledWidth = bounds.Width * percent / 100;
                if (filledWidth > 0)
                {
                    Rectangle filled = new Rectangle(bounds.X, bounds.Y, filledWidth, bounds.Height);
                    // The current clip is saved so it can be restored after the fill. The border
                    // and text then draw without the outline clip, and the fill cannot spill past
                    // rounded ends.
                    Region clip = g.Clip;
                    g.SetClip(outline, CombineMode.Intersect);
                    // FillBrush returns a new brush each time, and the using block disposes it.
                    using (Brush fill = FillBrush(filled))
                    {
                        g.FillRectangle(fill, filled);
                    }
                    g.Clip = clip;
                }

                if (borderDisplay && borderSize > 0)
                {
                    using (Pen pen = new Pen(borderColor, borderSize))
                    {
                        g.DrawPath(pen, outline);
                    }
                }

                if (percentDisplay)
                {
                    // The text uses the clamped value, so it never reads below 0% or above 100%.
                    // It is centred on the whole client area rather than on the filled part.
                    TextRenderer.DrawText(g, percent + "%", Font, ClientRectangle, ForeColor,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
                }
            }
        }

        private Brush FillBrush(Rectangle filled)
        {
            if (fillingMethod == FillingType.Gradient)
            {
                LinearGradientMode mode = gradientMethod == FillDirection.Horizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical;
                // The gradient spans only the filled rectangle, so Color2 appears at the end of
                // the fill, not at the end of the bar. Both sides are kept at least 1 pixel
                // because a gradient brush cannot take an empty rectangle.
                return new LinearGradientBrush(new Rectangle(filled.X, filled.Y, Math.Max(1, filled.Width), Math.Max(1, filled.Height)), color1, color2, mode);
            }
            return new SolidBrush(color1);
        }

        private GraphicsPath ShapePath(Rectangle bounds)
        {
            GraphicsPath path = new GraphicsPath();
            if (shape == ProgressBarShape.RoundedRectangle)
            {
                // The arc diameter is the smaller side. For example, a 199×19 bar gets 19-pixel
                // semicircles at each end.
                int d = Math.Min(bounds.Height, bounds.Width);
                // The left arc starts at 90° and sweeps 180° through the left side to the top. The
                // right arc starts at 270° and sweeps through the right side to the bottom.
                // CloseFigure then joins the ends with straight edges, which gives a pill shape.
                path.AddArc(bounds.X, bounds.Y, d, d, 90, 180);
                path.AddArc(bounds.Right - d, bounds.Y, d, d, 270, 180);
                path.CloseFigure();
            }
            else
            {
                path.AddRectangle(bounds);
            }
            // The caller owns the returned path and disposes it.
            return path;
        }
    }
}
