/*
 * Modal dialog that asks for the user name and password a proxy requires, with a check box to
 * remember the password. It is shown only through ShowAuthenticationForm. That method first sets
 * the proxy name, then redraws the texts so the message includes it, pre-fills the fields and
 * shows the dialog over the owner. The caller's ref values are replaced only when the user
 * confirms with OK.
 */
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Asks for the user name and password that a proxy server requires, with a "remember
    /// password" check box.
    /// </summary>
    public class AuthenticationForm : LocalizableForm
    {
        private readonly Form owner;
        private readonly Label messageLabel = new Label();
        private readonly Label userLabel = new Label();
        private readonly Label passwordLabel = new Label();
        private readonly TextBox userBox = new TextBox();
        private readonly TextBox passwordBox = new TextBox();
        private readonly CheckBox rememberCheck = new CheckBox();
        private readonly Button okButton = new Button();
        private readonly Button cancelButton = new Button();
        /// <summary>
        /// Read by SetCulture when it builds the message, so it must be set before SetCulture runs.
        /// </summary>
        private string proxyServer = "";

        public AuthenticationForm(Form owner)
        {
            this.owner = owner;

            WindowUtils.MakeDialog(this);

            TableLayoutPanel layout = new TableLayoutPanel();
            layout.ColumnCount = 2;
            layout.AutoSize = true;
            layout.Padding = new Padding(10);

            messageLabel.AutoSize = true;
            messageLabel.MaximumSize = new Size(360, 0);
            userLabel.AutoSize = true;
            passwordLabel.AutoSize = true;
            userBox.Width = 200;
            passwordBox.Width = 200;
            passwordBox.UseSystemPasswordChar = true;
            rememberCheck.AutoSize = true;
            okButton.DialogResult = DialogResult.OK;
            cancelButton.DialogResult = DialogResult.Cancel;

            // Two-column grid: the message spans both columns, the labels sit on the left, and the
            // check box sits under the inputs.
            layout.Controls.Add(messageLabel, 0, 0);
            layout.SetColumnSpan(messageLabel, 2);
            layout.Controls.Add(userLabel, 0, 1);
            layout.Controls.Add(userBox, 1, 1);
            layout.Controls.Add(passwordLabel, 0, 2);
            layout.Controls.Add(passwordBox, 1, 2);
            layout.Controls.Add(rememberCheck, 1, 3);
            layout.Controls.Add(okButton, 0, 4);
            layout.Controls.Add(cancelButton, 1, 4);
            Controls.Add(layout);
            // Enter and Escape reach the buttons, whose DialogResult values close the dialog.
            AcceptButton = okButton;
            CancelButton = cancelButton;

            SetCulture(null);
        }

        public override void SetCulture(string culture)
        {
            // The culture argument is ignored and the texts are fixed.
            Text = "Proxy authentication";
            messageLabel.Text = string.Format("The proxy server {0} requires a user name and password.", proxyServer);
            userLabel.Text = "User name:";
            passwordLabel.Text = "Password:";
            rememberCheck.Text = "Remember password";
            okButton.Text = "OK";
            cancelButton.Text = "Cancel";
        }

        /// <summary>
        /// Shows the dialog filled with the given values; on OK the entered values are handed
        /// back through the ref parameters.
        /// </summary>
        public DialogResult ShowAuthenticationForm(ref string userName, ref string passwd, string proxyServer, ref bool bRememberPasswd)
        {
            this.proxyServer = proxyServer ?? "";
            // Runs again so the message shows the proxy name just set.
            SetCulture(null);
            // A null value is shown as an empty field.
            userBox.Text = userName ?? "";
            passwordBox.Text = passwd ?? "";
            rememberCheck.Checked = bRememberPasswd;

            DialogResult result = ShowDialog(owner);
            // On Cancel or close, the caller's ref values are left as they were passed in.
            if (result == DialogResult.OK)
            {
                userName = userBox.Text;
                passwd = passwordBox.Text;
                bRememberPasswd = rememberCheck.Checked;
            }
            return result;
        }
    }
}
