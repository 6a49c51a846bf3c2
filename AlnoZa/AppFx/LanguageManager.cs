using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;

namespace AlnoZa.AppFx
{
    /// <summary>The program's language: the forms that follow it, and the culture they are shown in.</summary>
    public class LanguageManager : ILocalizedFormList
    {
        private readonly List<LocalizableForm> forms = new List<LocalizableForm>();
        private string currentCulture = Thread.CurrentThread.CurrentUICulture.Name;

        public string CurrentCulture
        {
            get { return currentCulture; }
        }

        public void Add(Form form)
        {
            LocalizableForm localizable = form as LocalizableForm;
            if (localizable != null && !forms.Contains(localizable))
            {
                forms.Add(localizable);
            }
        }

        /// <summary>Makes the culture current and shows every known form in it.</summary>
        public void ApplyCultureForAll(string culture)
        {
            currentCulture = culture;
            CultureInfo info = new CultureInfo(culture);
            Thread.CurrentThread.CurrentUICulture = info;
            foreach (LocalizableForm form in forms.ToArray())
            {
                if (!form.IsDisposed)
                {
                    form.LocalizeForm(this);
                }
            }
        }

        /// <summary>Keeps the current culture for the next start.</summary>
        public void WriteCurrentCulture()
        {
            Utils.Regedit.WriteValue(false, Utils.Programs.DVS_REG_KEY, "Culture", currentCulture);
        }
    }
}
