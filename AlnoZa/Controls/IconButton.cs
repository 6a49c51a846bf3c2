using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// A flat button that paints its own picture and text: ImageNorm normally, ImageOver while the
    /// mouse is over it, each drawn at ImageSize. The text follows the picture, moved by
    /// TextHOffset/TextVOffset, and takes TextHighlightColor while hovered. HoverColor and
    /// HighlightColor fill the background while hovered or while Highlighted is set.
    /// </summary>
    public class IconButton : Button
    {
        private bool hovered;
        private bool pressed;
        private bool alternateState;
        private bool highlighted;
        private Image imageNorm;
        private Image imageOver;
        private Size imageSize = new Size(16, 16);

        public IconButton()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.SupportsTransparentBackColor, true);
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            Cursor = Cursors.Hand;
        }

        /// <summary>Draws the button as pressed for as long as it is set (a toggled state).</summary>
        public bool AlternateState
        {
            get { return alternateState; }
            set { alternateState = value; Invalidate(); }
        }

        /// <summary>Draws the focus rectangle while the button is held down and has the focus.</summary>
        public bool DrawFocusOnPressed { get; set; }

        /// <summary>Moves the picture and text one pixel down and right while the button is held down.</summary>
        public bool DrawDownInPressedState { get; set; }

        /// <summary>Fills the background with HighlightColor.</summary>
        public bool Highlighted
        {
            get { return highlighted; }
            set { highlighted = value; Invalidate(); }
        }

        /// <summary>Background while the mouse is over the button; Color.Empty keeps BackColor.</summary>
        public Color HoverColor { get; set; }

        /// <summary>Background while Highlighted is set; Color.Empty keeps BackColor.</summary>
        public Color HighlightColor { get; set; }

        /// <summary>Text colour while the mouse is over the button; Color.Empty keeps ForeColor.</summary>
        public Color TextHighlightColor { get; set; }

        public int TextHOffset { get; set; }

        public int TextVOffset { get; set; }

        public Size ImageSize
        {
            get { return imageSize; }
            set { imageSize = value; Invalidate(); }
        }

        public Image ImageNorm
        {
            get { return imageNorm; }
            set { imageNorm = value; Invalidate(); }
        }

        /// <summary>The picture shown while the mouse is over the button; without one ImageNorm stays.</summary>
        public Image ImageOver
        {
            get { return imageOver; }
            set { imageOver = value; Invalidate(); }
        }

        /// <summary>Sets the width to what the picture, the offset and the text need.</summary>
        public void AdjustSize()
        {
            int width = Padding.Horizontal;
            if (imageNorm != null)
            {
                width += imageSize.Width;
            }
            if (!string.IsNullOrEmpty(Text))
            {
                width += TextHOffset + TextRenderer.MeasureText(Text, Font, Size.Empty, TextFormatFlags.SingleLine).Width;
            }
            Width = width;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hovered = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hovered = false;
            pressed = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                pressed = true;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Color back = BackColor;
            if (highlighted && !HighlightColor.IsEmpty)
            {
                back = HighlightColor;
            }
            else if (hovered && !HoverColor.IsEmpty)
            {
                back = HoverColor;
            }
            if (back == Color.Transparent)
            {
                InvokePaintBackground(this, e);
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(back))
                {
                    g.FillRectangle(brush, ClientRectangle);
                }
            }

            bool down = pressed || alternateState;
            int shift = down && DrawDownInPressedState ? 1 : 0;
            Image image = hovered && imageOver != null ? imageOver : imageNorm;
            Rectangle imageRect = Rectangle.Empty;
            if (image != null)
            {
                imageRect = new Rectangle(AlignedPoint(ImageAlign, imageSize), imageSize);
                if (!string.IsNullOrEmpty(Text))
                {
                    // With a text the picture keeps to the left edge and the text follows it.
                    imageRect.X = Padding.Left;
                }
                imageRect.Offset(shift, shift);
                g.DrawImage(image, imageRect);
            }

            if (!string.IsNullOrEmpty(Text))
            {
                Rectangle textRect = ClientRectangle;
                if (image != null)
                {
                    textRect = new Rectangle(imageRect.Right, 0, Math.Max(0, ClientSize.Width - imageRect.Right), ClientSize.Height);
                }
                textRect.Offset(TextHOffset + shift, TextVOffset + shift);
                Color textColor = hovered && !TextHighlightColor.IsEmpty ? TextHighlightColor : (Enabled ? ForeColor : SystemColors.GrayText);
                TextRenderer.DrawText(g, Text, Font, textRect, textColor, TextFlags(TextAlign));
            }

            if (down && DrawFocusOnPressed && Focused)
            {
                ControlPaint.DrawFocusRectangle(g, ClientRectangle);
            }
        }

        private Point AlignedPoint(ContentAlignment align, Size size)
        {
            int x = (ClientSize.Width - size.Width) / 2;
            int y = (ClientSize.Height - size.Height) / 2;
            if ((align & (ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft)) != 0)
            {
                x = Padding.Left;
            }
            else if ((align & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
            {
                x = ClientSize.Width - size.Width - Padding.Right;
            }
            if ((align & (ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight)) != 0)
            {
                y = Padding.Top;
            }
            else if ((align & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
            {
                y = ClientSize.Height - size.Height - Padding.Bottom;
            }
            return new Point(x, y);
        }

        private static TextFormatFlags TextFlags(ContentAlignment align)
        {
            TextFormatFlags flags = TextFormatFlags.SingleLine;
            switch (align)
            {
                case ContentAlignment.TopLeft: return flags | TextFormatFlags.Top | TextFormatFlags.Left;
                case ContentAlignment.TopCenter: return flags | TextFormatFlags.Top | TextFormatFlags.HorizontalCenter;
                case ContentAlignment.TopRight: return flags | TextFormatFlags.Top | TextFormatFlags.Right;
                case ContentAlignment.MiddleLeft: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Left;
                case ContentAlignment.MiddleRight: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Right;
                case ContentAlignment.BottomLeft: return flags | TextFormatFlags.Bottom | TextFormatFlags.Left;
                case ContentAlignment.BottomCenter: return flags | TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                case ContentAlignment.BottomRight: return flags | TextFormatFlags.Bottom | TextFormatFlags.Right;
                default: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
            }
        }
    }
}
