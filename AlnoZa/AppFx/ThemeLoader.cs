using System.Windows.Forms;

namespace AlnoZa.AppFx
{
    /// <summary>The main window's look: whether it is drawn without the system's border.</summary>
    public class ThemeLoader
    {
        private readonly Form form;

        public ThemeLoader(Form form)
        {
            this.form = form;
        }

        public bool IsBorderless
        {
            get { return form.FormBorderStyle == FormBorderStyle.None; }
        }
    }
}
