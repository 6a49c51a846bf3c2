using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Resources;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using Strings = AlnoZa.Resources.Linguist.App.Strings;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// The base of the settings dialog. ShowModal puts the settings of a PropsProvider into the
    /// controls (BeforeSetControlValues, DoSetControlValues), shows the dialog and, on OK, writes
    /// the controls back to the provider (RememberControlValues). The language list raises
    /// CultureChanged when the user picks another language.
    /// </summary>
    public abstract class OptionsFormBase : LocalizableForm
    {
        /// <summary>Texts looked up by key; see LocalizedStrings.</summary>
        public class LocalizedStringList
        {
            public string this[string key]
            {
                get { return Strings.GetString(key); }
            }
        }

        /// <summary>Log level 0 is "off"; levels 1 to 5 are the entries of the log level list.</summary>
        private static readonly string[] LogLevelNames =
        {
            StringResources.LogLevelError,
            StringResources.LogLevelWarning,
            StringResources.LogLevelInfo,
            StringResources.LogLevelDebug,
            StringResources.LogLevelTrace
        };

        protected PropsProvider provider;
        protected Form parent;
        protected readonly LocalizedStringList LocalizedStrings = new LocalizedStringList();

        private Graphics graphics;
        /// <summary>A culture applied before the first ShowModal waits here until the settings are known.</summary>
        private string pendingCulture;

        public event VoidStringDelegate CultureChanged;

        public event EventHandler CheckUpdatesClicked;

        protected OptionsFormBase(Form parent)
        {
            this.parent = parent;
        }

        /// <summary>Fills the language list; the derived form calls it once its controls exist.</summary>
        protected void Init()
        {
            ComboBox languages = GetLanguageCombo();
            foreach (string culture in LocalizationManager.GetAvailableLanguages(null))
            {
                languages.Items.Add(new Language(culture));
            }
            languages.SelectedIndexChanged += OnLanguageSelected;
        }

        protected abstract ComboBox GetLanguageCombo();

        protected abstract ComboBox GetLogLevelCombo();

        public virtual void BeforeSetControlValues()
        {
        }

        protected abstract void DoSetControlValues();

        public abstract void RememberControlValues();

        public virtual void OnFormClosedByCancel()
        {
        }

        /// <summary>
        /// A culture that waited for the settings is shown in the language list before the values
        /// are set (so the form remembers it as the language on opening) and applied after them,
        /// when the lists it relayouts are filled.
        /// </summary>
        public DialogResult ShowModal(PropsProvider provider)
        {
            this.provider = provider;
            string culture = pendingCulture;
            pendingCulture = null;
            if (culture != null)
            {
                SelectLanguage(culture);
            }
            SetControlValues();
            if (culture != null)
            {
                base.ApplyCulture(culture);
            }
            DialogResult result = ShowDialog(parent);
            if (result == DialogResult.OK)
            {
                RememberControlValues();
            }
            else
            {
                OnFormClosedByCancel();
            }
            return result;
        }

        /// <summary>
        /// The derived form reads the settings while it applies a culture, so before the first
        /// ShowModal the culture is kept and applied there.
        /// </summary>
        protected override void ApplyCulture(string culture)
        {
            if (provider == null)
            {
                pendingCulture = culture;
                return;
            }
            base.ApplyCulture(culture);
        }

        /// <summary>Shows the culture in the language list without raising CultureChanged.</summary>
        public override void SetCulture(string culture)
        {
            SelectLanguage(culture);
        }

        private void SelectLanguage(string culture)
        {
            ComboBox languages = GetLanguageCombo();
            languages.SelectedIndexChanged -= OnLanguageSelected;
            for (int i = 0; i < languages.Items.Count; i++)
            {
                if (((Language)languages.Items[i]).CultureInfoName == culture)
                {
                    languages.SelectedIndex = i;
                }
            }
            languages.SelectedIndexChanged += OnLanguageSelected;
        }

        private void OnLanguageSelected(object sender, EventArgs e)
        {
            Language language = GetLanguageCombo().SelectedItem as Language;
            if (language != null && CultureChanged != null)
            {
                CultureChanged(language.CultureInfoName);
            }
        }

        public void SetControlValues()
        {
            BeforeSetControlValues();
            DoSetControlValues();
        }

        /// <summary>Puts the settings into the controls again, for example after an activation.</summary>
        public void UpdateControlValues()
        {
            DoSetControlValues();
        }

        protected void OnCheckUpdatesClick()
        {
            if (CheckUpdatesClicked != null)
            {
                CheckUpdatesClicked(this, EventArgs.Empty);
            }
        }

        protected void ShowActivationResult(ActivationResult res, Form owner)
        {
            int error = res.ErrorCode != 0 ? res.ErrorCode : res.ExtendedErrorCode;
            MessageBox.Show(owner, SubscriptionHelper.GetRegistrationResultString(error), StringResources.ActivationCaption,
                MessageBoxButtons.OK, error == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }

        protected object[] GetLogginLevels()
        {
            return LogLevelNames;
        }

        /// <summary>Level 0 (off) selects nothing; a level above the list selects its last entry.</summary>
        protected int GetComboIndexByLogLevel(int level)
        {
            return Math.Min(level, GetLogLevelCombo().Items.Count) - 1;
        }

        protected int GetLogLevelFromCombo()
        {
            return GetLogLevelCombo().SelectedIndex + 1;
        }

        /// <summary>A Graphics of the form, for measuring texts.</summary>
        protected Graphics GetGraphics()
        {
            if (graphics == null)
            {
                graphics = CreateGraphics();
            }
            return graphics;
        }

        /// <summary>An image among the program's resources; null when there is none by that name.</summary>
        protected Image LoadImage(string name)
        {
            Stream stream = typeof(CommonData).Assembly.GetManifestResourceStream(name);
            return stream == null ? null : Image.FromStream(stream);
        }

        protected void SetItemKey(ListViewItem item, string key)
        {
            item.Name = key;
        }

        protected void SetLabelColor(Label label, Color color)
        {
            label.BackColor = color;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && graphics != null)
            {
                graphics.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
