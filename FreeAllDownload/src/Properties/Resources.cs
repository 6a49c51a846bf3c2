using System.Drawing;

namespace FreeAllDownload.Properties
{
    /// <summary>The program's own pictures; main_icon.ico is a blank placeholder for the missing art.</summary>
    internal static class Resources
    {
        private static Icon mainIcon;

        internal static Icon main_icon
        {
            get
            {
                if (mainIcon == null)
                {
                    mainIcon = new Icon(typeof(Resources).Assembly.GetManifestResourceStream("FreeAllDownload.Properties.main_icon.ico"));
                }
                return mainIcon;
            }
        }
    }
}
