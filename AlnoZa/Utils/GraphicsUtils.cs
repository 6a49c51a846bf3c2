using System.Drawing;
using System.Drawing.Drawing2D;

namespace AlnoZa.Utils
{
    /// <summary>Image helpers.</summary>
    public static partial class GraphicsUtils
    {
        /// <summary>
        /// A width x height copy of a video thumbnail: the middle of the image is cut to the
        /// target's proportions (which drops the black bars of a 4:3 thumbnail of a wide video)
        /// and scaled to fit.
        /// </summary>
        public static Image AdjustYouTubeThumbnail(Image image, int width, int height)
        {
            float targetRatio = (float)width / height;
            RectangleF source;
            if ((float)image.Width / image.Height > targetRatio)
            {
                float cutWidth = image.Height * targetRatio;
                source = new RectangleF((image.Width - cutWidth) / 2, 0, cutWidth, image.Height);
            }
            else
            {
                float cutHeight = image.Width / targetRatio;
                source = new RectangleF(0, (image.Height - cutHeight) / 2, image.Width, cutHeight);
            }
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(image, new RectangleF(0, 0, width, height), source, GraphicsUnit.Pixel);
            }
            return result;
        }
    }
}
