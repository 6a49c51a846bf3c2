/*
 * Builds a small modal dialog in code with a wrapped message, one check box, and either Yes/No or
 * a single OK button. It returns both the pressed button and the check box's final state. Each
 * Show call creates and disposes its own form, so an instance keeps only the owner window between
 * calls.
 */
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;

namespace AlnoZa.Utils
{
    /// <summary>A message box with a check box under the text (such as "Don't ask again").</summary>
    public class CheckedMessageBox
    {
        /// <summary>YesNo: Yes and No buttons; SingleBtn: one OK button.</summary>
        public enum BtnsMode { YesNo, SingleBtn }

        private readonly Form owner;

        public CheckedMessageBox(Form owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Shows the box modally. isChecked gives the check box's first state and receives its
        /// last one. Returns Yes or No, or OK for a single button (closing the box gives No, or
        /// OK for a single button).
        /// </summary>
        public DialogResult Show(string caption, string text, string checkText, ref bool isChecked, BtnsMode mode = BtnsMode.YesNo)
        {
            using (Form form = new Form())
            {
                form.Text = caption;
                // The second argument tells WindowUtils.MakeDialog whether an owner window was
                // given.
                WindowUtils.MakeDialog(form, owner != null);
                form.Padding = new Padding(12);

                FlowLayoutPanel panel = new FlowLayoutPanel();
                panel.FlowDirection = FlowDirection.TopDown;
                panel.AutoSize = true;
                panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                Label label = new Label();
                label.AutoSize = true;
                // Width 420 with height 0 wraps the text at 420 pixels and lets the label grow
                // downward as far as the text needs.
                label.MaximumSize = new Size(420, 0);
                label.Text = text;
                label.Margin = new Padding(0, 0, 0, 12);
                panel.Controls.Add(label);

                CheckBox checkBox = new CheckBox();
                checkBox.AutoSize = true;
                checkBox.Text = checkText;
                checkBox.Checked = isChecked;
                checkBox.Margin = new Padding(0, 0, 0, 12);
                panel.Controls.Add(checkBox);

                FlowLayoutPanel buttons = new FlowLayoutPanel();
                // Right-to-left flow puts the first added button at the right edge, so No sits to
                // the right of Yes. The Right anchor aligns the row to the right within the panel.
                buttons.FlowDirection = FlowDirection.RightToLeft;
                buttons.AutoSize = true;
                buttons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                buttons.Anchor = AnchorStyles.Right;
                if (mode == BtnsMode.SingleBtn)
                {
                    Button ok = MakeButton("OK", DialogResult.OK);
                    buttons.Controls.Add(ok);
                    // OK is both the accept and the cancel button, so Enter and Esc both close the
                    // box with OK.
                    form.AcceptButton = ok;
                    form.CancelButton = ok;
                }
                else
                {
                    Button no = MakeButton("No", DialogResult.No);
                    Button yes = MakeButton("Yes", DialogResult.Yes);
                    buttons.Controls.Add(no);
                    buttons.Controls.Add(yes);
                    // Enter presses Yes and Esc presses No.
                    form.AcceptButton = yes;
                    form.CancelButton = no;
                }
                panel.Controls.Add(buttons);
                form.Controls.Add(panel);

                // A button's DialogResult ends ShowDialog with that value; closing the window by
                // its frame gives Cancel instead.
                DialogResult result = form.ShowDialog(owner);
                // Read before the using block disposes the form, whichever way the dialog ended.
                isChecked = checkBox.Checked;
                if (result == DialogResult.Cancel)
                {
                    // Mapping Cancel this way means callers only ever see the results of the box's
                    // own buttons.
                    result = mode == BtnsMode.SingleBtn ? DialogResult.OK : DialogResult.No;
                }
                return result;
            }
        }

        private static Button MakeButton(string text, DialogResult result)
        {
            Button button = new Button();
            button.Text = text;
            // Setting DialogResult makes a click close the modal form with that result, with no
            // Click handler needed.
            button.DialogResult = result;
            button.Size = new Size(80, 26);
            return button;
        }
    }
}
