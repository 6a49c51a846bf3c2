using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFxApi;

namespace AlnoZa.Controls
{
    /// <summary>
    /// The start page shown over the empty download list: a free part and a premium part, laid out
    /// by Mode (the premium part over the free one, under it, or alone), and a close mark that
    /// raises onClose. The owner passes the screen position of the list's corner in
    /// UpdateGlobalControlsLocation and forwards the list's mouse moves to OnMouseMove, which
    /// highlights the premium part while the pointer is on it.
    /// </summary>
    public class StartupControl : UserControl
    {
        public enum ViewMode { FreeAndPremiumOverlay, FreeAndPremiumBottom, OnlyPremium }

        public event VoidDelegate onClose;

        private readonly Panel freePanel;
        private readonly Panel premiumPanel;
        private readonly Label premiumLabel;
        private readonly Label closeMark;
        private ViewMode mode;
        private Point globalLocation;
        private bool premiumHovered;

        public StartupControl(ViewMode mode)
        {
            Size = new Size(400, 240);
            BackColor = Color.White;

            freePanel = new Panel();
            freePanel.BackColor = Color.White;

            premiumPanel = new Panel();
            premiumPanel.BackColor = Color.FromArgb(240, 244, 250);
            premiumLabel = new Label();
            premiumLabel.AutoSize = false;
            premiumLabel.Dock = DockStyle.Fill;
            premiumLabel.TextAlign = ContentAlignment.MiddleCenter;
            premiumPanel.Controls.Add(premiumLabel);

            closeMark = new Label();
            closeMark.AutoSize = true;
            closeMark.Text = "\u00D7";
            closeMark.Cursor = Cursors.Hand;
            closeMark.Click += delegate { Close(); };

            Controls.Add(closeMark);
            Controls.Add(premiumPanel);
            Controls.Add(freePanel);
            OnSetCulture();
            Mode = mode;
        }

        public ViewMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                LayoutParts();
            }
        }

        /// <summary>Puts the texts of the current language on the page again.</summary>
        public void OnSetCulture()
        {
            premiumLabel.Text = AlnoZa.Resources.CommonData.PremiumMembership;
        }

        /// <summary>Remembers where the list's corner is on the screen; OnMouseMove measures from it.</summary>
        public void UpdateGlobalControlsLocation(int x, int y)
        {
            globalLocation = new Point(x, y);
        }

        /// <summary>Highlights the premium part while the pointer is on it, and ends the highlight when it leaves.</summary>
        public void OnMouseMove()
        {
            Point pointer = Cursor.Position;
            Point local = new Point(pointer.X - globalLocation.X - Left, pointer.Y - globalLocation.Y - Top);
            bool onPremium = premiumPanel.Bounds.Contains(local);
            if (onPremium == premiumHovered)
            {
                return;
            }
            premiumHovered = onPremium;
            premiumLabel.Font = new Font(Font, onPremium ? FontStyle.Underline : FontStyle.Regular);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutParts();
        }

        private void Close()
        {
            Visible = false;
            if (onClose != null)
            {
                onClose();
            }
        }

        private void LayoutParts()
        {
            if (premiumPanel == null)
            {
                return;
            }
            Rectangle area = ClientRectangle;
            closeMark.Location = new Point(area.Right - closeMark.Width - 4, 4);
            switch (mode)
            {
                case ViewMode.OnlyPremium:
                    freePanel.Visible = false;
                    premiumPanel.Bounds = area;
                    break;
                case ViewMode.FreeAndPremiumBottom:
                    freePanel.Visible = true;
                    freePanel.Bounds = new Rectangle(area.X, area.Y, area.Width, area.Height / 2);
                    premiumPanel.Bounds = new Rectangle(area.X, area.Y + area.Height / 2, area.Width, area.Height - area.Height / 2);
                    break;
                default:
                    // The premium part lies on the free one, a quarter of the height in from each edge.
                    freePanel.Visible = true;
                    freePanel.Bounds = area;
                    premiumPanel.Bounds = new Rectangle(area.X + area.Width / 8, area.Y + area.Height / 4, area.Width * 3 / 4, area.Height / 2);
                    break;
            }
            closeMark.BringToFront();
        }
    }
}
