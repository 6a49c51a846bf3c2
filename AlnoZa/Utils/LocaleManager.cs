using System.Threading;

namespace AlnoZa.Utils
{
    /// <summary>The culture the program's texts are shown in.</summary>
    public static partial class LocaleManager
    {
        /// <summary>The name of the current UI culture ("de-DE").</summary>
        public static string CurrentCulture
        {
            get { return Thread.CurrentThread.CurrentUICulture.Name; }
        }
    }
}
