using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using AlnoZa.AppFxApi;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// A form whose texts follow the program's language. LocalizeForm applies the language manager's
    /// current culture: the form's own resources for that culture are put on the form and its
    /// controls again, then SetCulture lets the form redo what its code builds from texts.
    /// </summary>
    public class LocalizableForm : Form
    {
        /// <summary>The screen's horizontal resolution; 96 is the 100% baseline.</summary>
        public float dpiX = 96f;

        protected ILocalizedFormList locMgr;

        public LocalizableForm()
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                dpiX = g.DpiX;
            }
        }

        /// <summary>
        /// Applies the manager's current culture to this form. The manager calls it again for
        /// each of its forms when the language changes.
        /// </summary>
        public void LocalizeForm(ILocalizedFormList locMgr)
        {
            this.locMgr = locMgr;
            ApplyCulture(locMgr.CurrentCulture);
        }

        protected virtual void ApplyCulture(string culture)
        {
            BeforeSetCulture();
            ApplyResources(culture);
            SetCulture(culture);
        }

        /// <summary>Runs before the new culture's resources are applied.</summary>
        public virtual void BeforeSetCulture()
        {
        }

        /// <summary>Runs after the new culture's resources are applied.</summary>
        public virtual void SetCulture(string culture)
        {
        }

        /// <summary>Forms built without a designer have no resources, so nothing is applied.</summary>
        private void ApplyResources(string culture)
        {
            if (GetType().Assembly.GetManifestResourceInfo(GetType().FullName + ".resources") == null)
            {
                return;
            }
            CultureInfo ci = string.IsNullOrEmpty(culture) ? CultureInfo.InvariantCulture : new CultureInfo(culture);
            ComponentResourceManager resources = new ComponentResourceManager(GetType());
            SuspendLayout();
            resources.ApplyResources(this, "$this", ci);
            ApplyResources(resources, Controls, ci);
            ResumeLayout(false);
            PerformLayout();
        }

        private static void ApplyResources(ComponentResourceManager resources, Control.ControlCollection controls, CultureInfo ci)
        {
            foreach (Control c in controls)
            {
                resources.ApplyResources(c, c.Name, ci);
                ApplyResources(resources, c.Controls, ci);
            }
        }
    }
}
