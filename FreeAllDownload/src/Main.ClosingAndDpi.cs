using System.Windows.Forms;

namespace FreeAllDownload
{
    public partial class Main
    {
        /// <summary>Keeps the list as it is when the window closes.</summary>
        private void PrepareForClosing()
        {
            if (connectionInfo != null)
            {
                connectionInfo.SaveState();
            }
        }

        /// <summary>On a screen above 96 DPI the window scales with the screen's resolution.</summary>
        private void InitHighDpi()
        {
            if (dpiX > 96f)
            {
                AutoScaleMode = AutoScaleMode.Dpi;
            }
        }
    }
}
