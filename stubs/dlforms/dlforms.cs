// Stand-in for the native (Qt) dialogs of dlforms.dll: each dialog is a plain Windows Forms dialog with the same choices, returning the same codes.
using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;

namespace AlnoZa.Utils
{
    public static class dlforms
    {
        /// <summary>The premium offer: 4 = buy, 5 = learn more, 0 = closed.</summary>
        public static int showPremiumOfferForm(uint hwndParent, string qtLang)
        {
            return ShowChoice(Owner(hwndParent), "Premium", "Get the premium version: faster downloads without limits.",
                              "Buy", 4, "Learn more", 5, "Close", 0);
        }

        /// <summary>A new version is out: 3 = update now, 0 = later.</summary>
        public static int showUpdateAvailable(string whatsNew, string programName)
        {
            return ShowChoice(null, programName, "A new version of " + programName + " is available." + Environment.NewLine + Environment.NewLine + whatsNew,
                              "Update now", 3, "Later", 0);
        }

        /// <summary>The installer is downloaded: 2 = install now, 1 = install later, 3 = open the website, 0 = closed.</summary>
        public static int showUpdateSelectionForm(uint hwndParent, string qtLang, string appTitle)
        {
            return ShowChoice(Owner(hwndParent), appTitle, "The new version of " + appTitle + " is downloaded.",
                              "Install now", 2, "Install later", 1, "Open website", 3, "Close", 0);
        }

        /// <summary>A connection error: 13 = proxy settings, 8 = send the log report, 0 = closed.</summary>
        public static int showInfoErrorForm(string qtLang, string text, string url)
        {
            return ShowChoice(null, "Connection error", text + Environment.NewLine + url,
                              "Proxy settings", 13, "Send report", 8, "OK", 0);
        }

        private static IWin32Window Owner(uint hwnd)
        {
            return Control.FromHandle((IntPtr)hwnd);
        }

        /// <summary>Shows the text with one button per (caption, code) pair and returns the code of the button pressed, or 0.</summary>
        private static int ShowChoice(IWin32Window owner, string title, string text, params object[] buttons)
        {
            int result = 0;
            using (Form form = new Form())
            {
                form.Text = title;
                WindowUtils.MakeDialog(form, owner != null);
                form.ShowInTaskbar = owner == null;

                FlowLayoutPanel layout = new FlowLayoutPanel();
                layout.FlowDirection = FlowDirection.TopDown;
                layout.AutoSize = true;
                layout.Padding = new Padding(10);

                Label label = new Label();
                label.AutoSize = true;
                label.MaximumSize = new Size(420, 0);
                label.Text = text;
                layout.Controls.Add(label);

                FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
                buttonPanel.AutoSize = true;
                for (int i = 0; i + 1 < buttons.Length; i += 2)
                {
                    Button button = new Button();
                    int code = (int)buttons[i + 1];
                    button.AutoSize = true;
                    button.Text = (string)buttons[i];
                    button.Click += delegate { result = code; form.Close(); };
                    buttonPanel.Controls.Add(button);
                }
                layout.Controls.Add(buttonPanel);
                form.Controls.Add(layout);

                form.ShowDialog(owner);
            }
            return result;
        }
    }
}
