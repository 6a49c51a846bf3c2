/*
 * Shows a borderless, centred window sized to the bitmap without blocking, and returns it so the
 * caller can close it later. The picture must not be null, since its size sets the window's size.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    /// <summary>The start-up picture, shown until the main window closes it.</summary>
    public class Splash : Form
    {
        public static Splash ShowSplash(string title, Bitmap picture)
        {
            Splash splash = new Splash();
            splash.Text = title;
            splash.FormBorderStyle = FormBorderStyle.None;
            splash.StartPosition = FormStartPosition.CenterScreen;
            splash.ShowInTaskbar = false;
            splash.BackgroundImage = picture;
            splash.ClientSize = picture.Size;
            splash.Show();
            return splash;
        }
    }
}
