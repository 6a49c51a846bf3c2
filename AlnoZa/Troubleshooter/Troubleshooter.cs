/*
 * Shows a modal dialog for choosing how the program connects: no proxy, the system proxy, or a
 * manual proxy with address, port and login. The constructor loads the stored ProxySettings from
 * the PropsProvider into the fields. The combo's index is cast directly to and from
 * NetUtils.ProxyConfiguration, so the item order must match that enum. Save writes a new
 * ProxySettings back through the same provider, logs the chosen configuration, raises
 * ProxySettingsSaved and closes with OK; Cancel closes without saving anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.TroubleShooter;
using AlnoZa.Utils;

namespace AlnoZa.Troubleshooter
{
    /// <summary>
    /// Helps with connection problems: the user sets how the program reaches the internet (no
    /// proxy, the system's proxy or a proxy of their own). Saving stores the settings and raises
    /// ProxySettingsSaved so the program applies them.
    /// </summary>
    public class Troubleshooter : Form
    {
        private readonly PropsProvider provider;
        private readonly ILogWriter log;

        private readonly ComboBox proxyTypeCombo = new ComboBox();
        private readonly TextBox addressBox = new TextBox();
        private readonly TextBox portBox = new TextBox();
        private readonly TextBox userBox = new TextBox();
        private readonly TextBox passwordBox = new TextBox();

        public event VoidDelegate ProxySettingsSaved;

        /// <summary>
        /// Adding or removing a handler here changes ProxySettingsSaved itself, so both names reach
        /// the same handlers.
        /// </summary>
        public event VoidDelegate OnProxyChanged
        {
            add { ProxySettingsSaved += value; }
            remove { ProxySettingsSaved -= value; }
        }

        public Troubleshooter(PropsProvider provider, ILogWriter log)
        {
            this.provider = provider;
            this.log = log;

            Text = "Troubleshooter";
            WindowUtils.MakeDialog(this);

            TableLayoutPanel table = new TableLayoutPanel();
            table.ColumnCount = 2;
            table.AutoSize = true;
            table.Padding = new Padding(10);

            proxyTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            proxyTypeCombo.Items.AddRange(new object[] { "No proxy", "System proxy", "Manual proxy" });
            proxyTypeCombo.SelectedIndexChanged += delegate { UpdateControls(); };
            passwordBox.UseSystemPasswordChar = true;

            AddRow(table, "Connection:", proxyTypeCombo);
            AddRow(table, "Proxy address:", addressBox);
            AddRow(table, "Port:", portBox);
            AddRow(table, "User name:", userBox);
            AddRow(table, "Password:", passwordBox);

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            Button saveButton = new Button();
            saveButton.Text = "Save";
            saveButton.Click += OnSaveClick;
            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            buttons.Controls.Add(saveButton);
            buttons.Controls.Add(cancelButton);
            // After the five AddRow calls, RowCount is 5, so the buttons go into column 1 of a
            // sixth row, below the last field.
            table.Controls.Add(buttons, 1, table.RowCount);
            Controls.Add(table);
            AcceptButton = saveButton;
            CancelButton = cancelButton;

            ProxySettings settings = ProxySettings.Load(provider);
            // A stored value outside 0..2 (the combo's three items) falls back to 0, "No proxy",
            // because setting SelectedIndex out of range throws ArgumentOutOfRangeException.
            proxyTypeCombo.SelectedIndex = (int)settings.Configuration >= 0 && (int)settings.Configuration < proxyTypeCombo.Items.Count ? (int)settings.Configuration : 0;
            addressBox.Text = settings.Address;
            portBox.Text = settings.Port;
            userBox.Text = settings.UserName;
            passwordBox.Text = settings.Password;
            // Sets the enabled state of the fields for the loaded choice.
            UpdateControls();
        }

        public DialogResult ShowModal(Form owner)
        {
            return ShowDialog(owner);
        }

        private static void AddRow(TableLayoutPanel table, string caption, Control control)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            // Every field is 220 pixels wide, whatever its type.
            control.Width = 220;
            table.Controls.Add(label, 0, table.RowCount);
            table.Controls.Add(control, 1, table.RowCount);
            // RowCount starts at 0 and counts the pairs added so far, so the first call fills row
            // 0 and each later call fills the next row.
            table.RowCount++;
        }

        /// <summary>The address and port are only for a manual proxy; the login is for any proxy.</summary>
        private void UpdateControls()
        {
            bool manual = proxyTypeCombo.SelectedIndex == (int)NetUtils.ProxyConfiguration.ManualProxy;
            addressBox.Enabled = manual;
            portBox.Enabled = manual;
            userBox.Enabled = proxyTypeCombo.SelectedIndex != (int)NetUtils.ProxyConfiguration.NoProxy;
            passwordBox.Enabled = userBox.Enabled;
        }

        private void OnSaveClick(object sender, EventArgs e)
        {
            ProxySettings settings = new ProxySettings();
            settings.Configuration = (NetUtils.ProxyConfiguration)proxyTypeCombo.SelectedIndex;
            // The address and port are trimmed; the user name and password are kept exactly as
            // typed.
            settings.Address = addressBox.Text.Trim();
            settings.Port = portBox.Text.Trim();
            settings.UserName = userBox.Text;
            settings.Password = passwordBox.Text;
            // Disabled fields are saved too, so with "No proxy" chosen the old address and login
            // are still stored.
            settings.Save(provider);
            log.Debug("Troubleshooter: proxy settings saved (" + settings.Configuration + ")");

            if (ProxySettingsSaved != null)
            {
                ProxySettingsSaved();
            }
            // Setting DialogResult closes the dialog after the handlers have run, so they run
            // while it is still open.
            DialogResult = DialogResult.OK;
        }
    }
}
