using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A dialog that shows the labels and links the caller has laid out, with buttons under
    /// them. The caller sets its Size and Text before Show.
    /// </summary>
    public class CommonLinkedMsgBox : Form
    {
        /// <summary>Ok: one OK button; OkLater: OK and Later.</summary>
        public enum Buttons { Ok, OkLater }

        private readonly Form owner;

        /// <summary>Raised when the OK button is clicked, before the dialog closes.</summary>
        public event EventHandler onBtnOkClicked;

        public CommonLinkedMsgBox(Form owner)
        {
            this.owner = owner;
            WindowUtils.MakeDialog(this, owner != null, false);
        }

        public DialogResult Show(IList<Control> controls)
        {
            return Show(controls, Buttons.Ok);
        }

        /// <summary>Shows the controls at their own places, modally; returns OK, or Cancel for Later or closing.</summary>
        public DialogResult Show(IList<Control> controls, Buttons buttons)
        {
            foreach (Control control in controls)
            {
                Controls.Add(control);
            }

            Button ok = new Button();
            ok.Text = "OK";
            ok.Size = new Size(80, 26);
            ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ok.Location = new Point(ClientSize.Width - ok.Width - 12, ClientSize.Height - ok.Height - 12);
            ok.Click += OnOkClick;
            Controls.Add(ok);
            AcceptButton = ok;

            if (buttons == Buttons.OkLater)
            {
                Button later = new Button();
                later.Text = "Later";
                later.Size = new Size(80, 26);
                later.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                later.Location = new Point(ok.Left - later.Width - 8, ok.Top);
                later.DialogResult = DialogResult.Cancel;
                Controls.Add(later);
                CancelButton = later;
            }

            return ShowDialog(owner);
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            if (onBtnOkClicked != null)
            {
                onBtnOkClicked(this, e);
            }
            DialogResult = DialogResult.OK;
        }
    }
}
