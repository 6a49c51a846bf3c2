/*
 * Dialog for reordering and pruning popular-list entries, each row's Tag holding its
 * PopularListItem. ShowModal loads the list and shows the dialog. On OK it returns the entries in
 * their current row order; otherwise it returns a copy of the list it was given. The Up, Down and
 * Remove buttons change only the rows, so nothing outside the dialog changes until OK. Reset to
 * default raises ResetToDefaultClick, and a handler is expected to load the defaults back with
 * UpdatePopularList.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Configures the popular-list menu: the entries can be moved up and down and removed, and
    /// "Reset to default" asks the owner (ResetToDefaultClick) for the default list, which it
    /// hands back with UpdatePopularList.
    /// </summary>
    public class ConfigurePopularListForm : Form
    {
        private readonly Form owner;
        private readonly ListView itemsView;
        private readonly Button upButton;
        private readonly Button downButton;
        private readonly Button removeButton;
        private readonly Button resetButton;
        private readonly Button okButton;
        private readonly Button cancelButton;

        /// <summary>
        /// With no subscriber, Reset to default does nothing.
        /// </summary>
        public event VoidDelegate ResetToDefaultClick;

        public ConfigurePopularListForm(Form owner)
        {
            this.owner = owner;
            Text = "Popular list";
            WindowUtils.MakeDialog(this, true, false);
            ClientSize = new Size(520, 320);

            itemsView = new ListView();
            itemsView.View = View.Details;
            itemsView.FullRowSelect = true;
            itemsView.HideSelection = false;
            itemsView.MultiSelect = false;
            itemsView.Columns.Add("Title", 200);
            itemsView.Columns.Add("URL", 270);
            // The list ends at x 402, leaving room for the button column AddButton places at x
            // 412.
            itemsView.SetBounds(12, 12, 390, 296);
            Controls.Add(itemsView);

            upButton = AddButton("Up", 12, OnUpButtonClick);
            downButton = AddButton("Down", 44, OnDownButtonClick);
            removeButton = AddButton("Remove", 76, OnRemoveButtonClick);
            resetButton = AddButton("Reset to default", 120, OnResetButtonClick);
            // OK and Cancel get no click handler because their DialogResult alone closes the
            // dialog.
            okButton = AddButton("OK", 250, null);
            okButton.DialogResult = DialogResult.OK;
            cancelButton = AddButton("Cancel", 282, null);
            cancelButton.DialogResult = DialogResult.Cancel;
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private Button AddButton(string text, int top, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(412, top, 96, 26);
            if (click != null)
            {
                button.Click += click;
            }
            Controls.Add(button);
            return button;
        }

        /// <summary>Shows the list for editing; returns the edited list on OK, the list as given otherwise.</summary>
        public IList<MediaFormatHelper.PopularListItem> ShowModal(IList<MediaFormatHelper.PopularListItem> items)
        {
            UpdatePopularList(items);
            if (ShowDialog(owner) != DialogResult.OK)
            {
                // A new list of the original entries, unchanged by any moves or removals made in
                // the dialog.
                return new List<MediaFormatHelper.PopularListItem>(items);
            }
            List<MediaFormatHelper.PopularListItem> result = new List<MediaFormatHelper.PopularListItem>();
            foreach (ListViewItem row in itemsView.Items)
            {
                // Row order after the user's moves decides the order of the result.
                result.Add((MediaFormatHelper.PopularListItem)row.Tag);
            }
            return result;
        }

        /// <summary>Shows these entries in place of the current ones.</summary>
        public void UpdatePopularList(IList<MediaFormatHelper.PopularListItem> items)
        {
            itemsView.BeginUpdate();
            // Replaces every row, so any earlier moves or removals are lost.
            itemsView.Items.Clear();
            foreach (MediaFormatHelper.PopularListItem item in items)
            {
                ListViewItem row = new ListViewItem(new string[] { item.Title, item.Url });
                row.Tag = item;
                itemsView.Items.Add(row);
            }
            itemsView.EndUpdate();
        }

        private void MoveSelected(int step)
        {
            if (itemsView.SelectedIndices.Count == 0)
            {
                return;
            }
            // MultiSelect is off, so the first selected index is the only one.
            int index = itemsView.SelectedIndices[0];
            int target = index + step;
            // Moves past either end are ignored; for example, Up on the top row leaves the list as
            // it is.
            if (target < 0 || target >= itemsView.Items.Count)
            {
                return;
            }
            ListViewItem row = itemsView.Items[index];
            itemsView.Items.RemoveAt(index);
            itemsView.Items.Insert(target, row);
            // The row is selected again after the move, so repeated Up or Down keeps moving the
            // same entry.
            row.Selected = true;
            row.EnsureVisible();
        }

        private void OnUpButtonClick(object sender, EventArgs e)
        {
            MoveSelected(-1);
        }

        private void OnDownButtonClick(object sender, EventArgs e)
        {
            MoveSelected(1);
        }

        private void OnRemoveButtonClick(object sender, EventArgs e)
        {
            if (itemsView.SelectedIndices.Count > 0)
            {
                // Removes the selected row only; the entry drops out of the result only if the
                // dialog ends with OK.
                itemsView.Items.RemoveAt(itemsView.SelectedIndices[0]);
            }
        }

        private void OnResetButtonClick(object sender, EventArgs e)
        {
            if (ResetToDefaultClick != null)
            {
                ResetToDefaultClick();
            }
        }
    }
}
