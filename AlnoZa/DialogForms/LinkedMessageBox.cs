/*
 * Builds a new modal dialog for each call, with an icon beside wrapped text and either a single OK
 * button or, when a link is given, the link plus OK and Cancel. Both public Show overloads go
 * through ShowBox, which chooses the layout only by whether linkText is null, so the link and the
 * Cancel button always appear together. The form is disposed when ShowBox returns, and only the
 * owner given at construction is kept between calls.
 */
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>A message box that can carry a link to a web page under its text.</summary>
    public class LinkedMessageBox
    {
        private readonly Form owner;

        public LinkedMessageBox(Form owner)
        {
            this.owner = owner;
        }

        /// <summary>The text with one OK button; isError shows the error icon, else the information icon.</summary>
        public DialogResult Show(string caption, string text, bool isError)
        {
            return ShowBox(caption, text, isError ? SystemIcons.Error : SystemIcons.Information, null, null);
        }

        /// <summary>
        /// The text, then linkText as a link that opens url in the browser, with OK and Cancel.
        /// Returns OK or Cancel.
        /// </summary>
        public DialogResult Show(string caption, string text, string linkText, string url)
        {
            return ShowBox(caption, text, SystemIcons.Warning, linkText, url);
        }

        private DialogResult ShowBox(string caption, string text, Icon icon, string linkText, string url)
        {
            using (Form form = new Form())
            {
                form.Text = caption;
                // Whether an owner was given is passed on to MakeDialog.
                WindowUtils.MakeDialog(form, owner != null);
                form.Padding = new Padding(12);

                TableLayoutPanel table = new TableLayoutPanel();
                table.AutoSize = true;
                table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                // The icon sits in column 0; the text and the buttons share column 1, so the
                // buttons line up under the text rather than under the icon.
                table.ColumnCount = 2;

                PictureBox picture = new PictureBox();
                picture.Image = icon.ToBitmap();
                picture.SizeMode = PictureBoxSizeMode.AutoSize;
                picture.Margin = new Padding(0, 0, 12, 0);
                table.Controls.Add(picture, 0, 0);

                FlowLayoutPanel texts = new FlowLayoutPanel();
                texts.FlowDirection = FlowDirection.TopDown;
                texts.AutoSize = true;
                texts.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                Label label = new Label();
                label.AutoSize = true;
                // The width is capped at 400 pixels and the height is not capped (0), so long text
                // wraps onto more lines instead of widening the box.
                label.MaximumSize = new Size(400, 0);
                label.Text = text;
                label.Margin = new Padding(0, 0, 0, 12);
                texts.Controls.Add(label);
                if (linkText != null)
                {
                    LinkLabel link = new LinkLabel();
                    link.AutoSize = true;
                    link.Text = linkText;
                    link.Margin = new Padding(0, 0, 0, 12);
                    // The delegate captures url. Clicking the link does not close the box, so the
                    // user still has to choose OK or Cancel.
                    link.LinkClicked += delegate { NetUtils.OpenUrlInBrowser(url); };
                    texts.Controls.Add(link);
                }
                table.Controls.Add(texts, 1, 0);

                FlowLayoutPanel buttons = new FlowLayoutPanel();
                // With right-to-left flow, the first control added sits at the right edge; Cancel
                // is added before OK, so OK ends up to the left of Cancel.
                buttons.FlowDirection = FlowDirection.RightToLeft;
                buttons.AutoSize = true;
                buttons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                buttons.Anchor = AnchorStyles.Right;
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Size = new Size(80, 26);
                form.AcceptButton = ok;
                // With only one button, Escape also returns OK. When a link is shown, the Cancel
                // button replaces it as CancelButton, so Escape returns Cancel.
                form.CancelButton = ok;
                if (linkText != null)
                {
                    Button cancel = new Button();
                    cancel.Text = "Cancel";
                    cancel.DialogResult = DialogResult.Cancel;
                    cancel.Size = new Size(80, 26);
                    buttons.Controls.Add(cancel);
                    form.CancelButton = cancel;
                }
                buttons.Controls.Add(ok);
                table.Controls.Add(buttons, 1, 1);
                form.Controls.Add(table);

                // The using block disposes the form and its controls once ShowDialog returns.
                return form.ShowDialog(owner);
            }
        }
    }
}
