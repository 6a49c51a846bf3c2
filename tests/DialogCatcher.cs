using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FreeAllDownload.Tests
{
    /// <summary>
    /// Closes every window that opens besides the main window while an action runs (the
    /// program's dialogs are modal), and records each one: its type and the texts it shows.
    /// With FAD_SCREENSHOTS set to a folder, the screen is saved there before each close.
    /// </summary>
    internal sealed class DialogCatcher : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        private readonly Timer timer = new Timer();
        private readonly Form main;
        private readonly string shotName;
        private readonly Dictionary<Form, DateTime> firstSeen = new Dictionary<Form, DateTime>();
        private readonly Dictionary<Form, int> offers = new Dictionary<Form, int>();
        private readonly Func<Form, int, bool> act;
        private int shots;
        private readonly HashSet<Form> earlier = new HashSet<Form>();

        /// <summary>
        /// act is offered each open dialog once it has been shown a moment (with the number of
        /// earlier offers) and returns true to have it closed; by default every dialog is closed.
        /// </summary>
        public DialogCatcher(Form main, string shotName = null, Func<Form, int, bool> act = null)
        {
            this.main = main;
            this.shotName = shotName;
            this.act = act ?? ((f, n) => true);
            // Windows already open (left by another program start in this process) are not this
            // catcher's.
            foreach (Form form in Application.OpenForms)
            {
                earlier.Add(form);
            }
            timer.Interval = 100;
            timer.Tick += delegate { CloseOpenDialogs(); };
            timer.Start();
        }

        /// <summary>Runs the action on this (UI) thread; dialogs it opens are closed as they appear.</summary>
        public static List<string> Run(Form main, Action action, string shotName = null, Func<Form, int, bool> act = null)
        {
            using (DialogCatcher catcher = new DialogCatcher(main, shotName, act))
            {
                action();
                TestEnvironment.WaitFor(() => false, 300);
                return catcher.Seen;
            }
        }

        /// <summary>Pumps messages until count dialogs were seen and all of them are closed again.</summary>
        public bool WaitSeen(int count, int timeoutMs)
        {
            return TestEnvironment.WaitFor(() => Seen.Count >= count && offers.Keys.All(f => !f.Visible || f.IsDisposed), timeoutMs);
        }

        private void CloseOpenDialogs()
        {
            foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
            {
                if (form == main || earlier.Contains(form) || !form.Visible || form.IsDisposed)
                {
                    continue;
                }
                DateTime first;
                if (!firstSeen.TryGetValue(form, out first))
                {
                    firstSeen[form] = DateTime.Now;
                    continue;
                }
                if (DateTime.Now - first < TimeSpan.FromMilliseconds(600))
                {
                    continue;
                }
                int n;
                offers.TryGetValue(form, out n);
                offers[form] = n + 1;
                if (n == 0)
                {
                    Seen.Add(Describe(form));
                    Screenshot();
                }
                if (!act(form, n))
                {
                    continue;
                }
                if (n > 0)
                {
                    Screenshot();
                }
                form.DialogResult = DialogResult.Cancel;
                form.Close();
            }
        }

        private void Screenshot()
        {
            string folder = Environment.GetEnvironmentVariable("FAD_SCREENSHOTS");
            if (!string.IsNullOrEmpty(folder) && shotName != null)
            {
                string file = System.IO.Path.Combine(folder, shotName + "-" + (++shots) + ".png");
                TestEnvironment.Run("import", "-window root \"" + file + "\"", null, 20000);
            }
        }

        /// <summary>The form's type and the texts it shows (a message box's text is drawn, not a control).</summary>
        public static string Describe(Form form)
        {
            List<string> texts = new List<string>();
            texts.Add(form.Text);
            FieldInfo msg = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (msg != null)
            {
                texts.Add((string)msg.GetValue(form));
            }
            AddTexts(form, texts);
            return form.GetType().Name + ": " + string.Join(" | ", texts.FindAll(t => !string.IsNullOrEmpty(t)));
        }

        private static void AddTexts(Control parent, List<string> texts)
        {
            foreach (Control c in parent.Controls)
            {
                if (c.Visible && (c is Label || c is TextBox || c is Button))
                {
                    texts.Add(c.Text);
                }
                AddTexts(c, texts);
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }

    internal static class FormCollectionExtensions
    {
        public static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form f in forms)
            {
                yield return f;
            }
        }
    }
}
