using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// A list view that paints its BackgroundImage behind the rows only while DrawBackgroundImage
    /// is set; otherwise the image is kept but not shown.
    /// </summary>
    public class SkinListView : ListView
    {
        private Image backgroundImage;
        private bool drawBackgroundImage;

        public bool DrawBackgroundImage
        {
            get { return drawBackgroundImage; }
            set
            {
                drawBackgroundImage = value;
                ApplyBackgroundImage();
            }
        }

        public override Image BackgroundImage
        {
            get { return backgroundImage; }
            set
            {
                backgroundImage = value;
                ApplyBackgroundImage();
            }
        }

        private void ApplyBackgroundImage()
        {
            base.BackgroundImage = drawBackgroundImage ? backgroundImage : null;
        }
    }
}
