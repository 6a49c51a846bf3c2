/*
 * Lets the user edit the tags of several items in one modal dialog: the list on the left picks an
 * item, and the fields on the right show and change a copy of it. ShowModal copies each
 * ConversionInfo into edits. On every change of selection, StoreItem first writes the fields back
 * into the copy that current points to, and then ShowItem loads the next copy. Only on OK are the
 * copies applied back onto the caller's items by index, so Cancel leaves those items unchanged.
 * While the dialog is open, outside code can fill in the shown item through AutoTagsClicked and
 * Update.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// The tags editor: title, artist, album, genre, year, track, comment and the cover for each
    /// finished file. Edits are made on copies and go into the items only on OK. For a playlist
    /// the form also asks to number the tracks, put in the current year and keep the video titles.
    /// </summary>
    public class TagsFormAdvanced : LocalizableForm
    {
        private readonly ListBox itemsList;
        private readonly TextBox titleBox;
        private readonly TextBox artistBox;
        private readonly TextBox albumBox;
        private readonly TextBox genreBox;
        private readonly TextBox yearBox;
        private readonly NumericUpDown trackBox;
        private readonly TextBox commentBox;
        private readonly CheckBox attachPictureCheck;
        private readonly PictureBox coverBox;
        private readonly CheckBox autoNumberTracksCheck;
        private readonly CheckBox useYearCheck;
        private readonly CheckBox useTitleCheck;
        private readonly Button autoTagsButton;
        private readonly Button okButton;
        private readonly Button cancelButton;

        /// <summary>
        /// Holds the working copies, in the same order as the list rows and the caller's infos;
        /// edits[i] is applied to infos[i] on OK.
        /// </summary>
        private List<ConversionInfo> edits = new List<ConversionInfo>();
        /// <summary>
        /// Index of the copy the fields currently show, or -1 when none; StoreItem writes back only
        /// when it is in range.
        /// </summary>
        private int current = -1;
        /// <summary>
        /// True while StoreItem rewrites a row's text, so OnItemSelected ignores the selection
        /// events that this raises.
        /// </summary>
        private bool renaming;

        /// <summary>The user asks to look the tags up (RockId).</summary>
        public event VoidDelegate AutoTagsClicked;

        public TagsFormAdvanced()
        {
            Text = "Tags";
            WindowUtils.MakeDialog(this, true, false);
            ClientSize = new Size(560, 330);

            itemsList = new ListBox();
            itemsList.SetBounds(12, 12, 180, 270);
            itemsList.SelectedIndexChanged += OnItemSelected;
            Controls.Add(itemsList);

            titleBox = AddTextField("Title:", 0);
            artistBox = AddTextField("Artist:", 1);
            albumBox = AddTextField("Album:", 2);
            genreBox = AddTextField("Genre:", 3);
            yearBox = AddTextField("Year:", 4);
            AddLabel("Track:", 5);
            trackBox = new NumericUpDown();
            trackBox.Maximum = 9999;
            // Row 5 is built by hand because AddTextField only makes text boxes; its top is 12 + 5
            // * 28 = 152.
            trackBox.SetBounds(270, 12 + 5 * 28, 70, 22);
            Controls.Add(trackBox);
            commentBox = AddTextField("Comment:", 6);

            attachPictureCheck = new CheckBox();
            attachPictureCheck.Text = "Attach picture";
            attachPictureCheck.SetBounds(200, 12 + 7 * 28, 160, 22);
            Controls.Add(attachPictureCheck);
            coverBox = new PictureBox();
            coverBox.SizeMode = PictureBoxSizeMode.Zoom;
            coverBox.BorderStyle = BorderStyle.FixedSingle;
            coverBox.SetBounds(460, 12 + 5 * 28, 88, 88);
            Controls.Add(coverBox);

            // The three playlist choices share row 8, below the picture check box; ShowModal hides
            // them when it gets no state.
            autoNumberTracksCheck = AddStateCheck("Number tracks", 200);
            useYearCheck = AddStateCheck("Current year", 320);
            useTitleCheck = AddStateCheck("Video titles", 430);

            autoTagsButton = new Button();
            autoTagsButton.Text = "Auto tags";
            autoTagsButton.SetBounds(12, 292, 100, 26);
            autoTagsButton.Click += OnAutoTagsButtonClick;
            Controls.Add(autoTagsButton);
            okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(368, 292, 85, 26);
            Controls.Add(okButton);
            cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(463, 292, 85, 26);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private void AddLabel(string text, int row)
        {
            Label label = new Label();
            label.Text = text;
            // Rows are 28 pixels apart, and each label sits 3 pixels lower than its field so the
            // texts line up; for example, row 2 puts the label at 71 and the box at 68.
            label.SetBounds(200, 15 + row * 28, 70, 20);
            Controls.Add(label);
        }

        private TextBox AddTextField(string text, int row)
        {
            AddLabel(text, row);
            TextBox box = new TextBox();
            // Fields in rows 0 to 4 are 180 pixels wide and end at x 450; later rows are 278 wide
            // and end at x 548.
            box.SetBounds(270, 12 + row * 28, row < 5 ? 180 : 278, 22);
            Controls.Add(box);
            return box;
        }

        private CheckBox AddStateCheck(string text, int left)
        {
            CheckBox check = new CheckBox();
            check.Text = text;
            check.SetBounds(left, 12 + 8 * 28, 110, 22);
            Controls.Add(check);
            return check;
        }

        /// <summary>
        /// Edits the infos. state, when given (a playlist), sets the playlist choices and
        /// newState returns them. On OK the edits go into the infos (with the tracks numbered and
        /// the current year put in when chosen) and true is returned.
        /// </summary>
        public bool ShowModal(IWin32Window owner, IList<ConversionInfo> infos, out TagsFormStateData newState, TagsFormStateData state, bool canAutoTag)
        {
            // The list and the copies are rebuilt on each call, so the form can be shown again
            // with other items. current is reset to -1 so that the StoreItem run by the first
            // selection writes nothing.
            edits = new List<ConversionInfo>();
            itemsList.Items.Clear();
            current = -1;
            foreach (ConversionInfo info in infos)
            {
                edits.Add(new ConversionInfo(info));
                // Rows are numbered from 1: right after Add, edits.Count is this item's 1-based
                // position.
                itemsList.Items.Add(ItemText(info, edits.Count));
            }
            bool isPlaylist = state != null;
            autoNumberTracksCheck.Visible = useYearCheck.Visible = useTitleCheck.Visible = isPlaylist;
            if (isPlaylist)
            {
                autoNumberTracksCheck.Checked = state.AutoNumberTracks;
                useYearCheck.Checked = state.UseYear;
                useTitleCheck.Checked = state.UseTitle;
            }
            autoTagsButton.Enabled = canAutoTag && edits.Count > 0;
            if (edits.Count > 0)
            {
                // Setting the index raises SelectedIndexChanged, which loads item 0 through
                // OnItemSelected; with no items, the fields are cleared directly.
                itemsList.SelectedIndex = 0;
            }
            else
            {
                ShowItem(null);
            }

            bool ok = ShowDialog(owner) == DialogResult.OK;
            // On Cancel, newState is the given state unchanged, which is null for a single file.
            newState = state;
            if (!ok)
            {
                return false;
            }
            // Saves the fields of the item still shown, since no change of selection has stored
            // them yet.
            StoreItem();
            if (isPlaylist)
            {
                newState = new TagsFormStateData();
                newState.AutoNumberTracks = autoNumberTracksCheck.Checked;
                newState.UseYear = useYearCheck.Checked;
                newState.UseTitle = useTitleCheck.Checked;
            }
            for (int i = 0; i < edits.Count; i++)
            {
                ConversionInfo edit = edits[i];
                if (isPlaylist && newState.AutoNumberTracks)
                {
                    // Numbering follows list order and overrides any typed track; for example, the
                    // third item gets track 3.
                    edit.Track = i + 1;
                }
                if (isPlaylist && newState.UseYear)
                {
                    // Puts in the year current when OK was pressed, as text, over whatever was
                    // typed.
                    edit.Year = DateTime.Now.Year.ToString();
                }
                // infos must keep the same count and order as when the dialog opened. CopyTags
                // covers only TagsInfo fields, so AttachPicture is copied separately.
                CopyTags(edit, infos[i]);
                infos[i].AttachPicture = edit.AttachPicture;
            }
            return true;
        }

        /// <summary>Puts tags found for the shown item (by the tag lookup) into its fields.</summary>
        public void Update(TagsInfo tags)
        {
            // With no item shown, the tags found are dropped.
            if (current < 0)
            {
                return;
            }
            // Storing first keeps the field that CopyTags does not touch (the picture check)
            // before the found tags overwrite the rest and ShowItem reloads the fields.
            StoreItem();
            CopyTags(tags, edits[current]);
            ShowItem(edits[current]);
        }

        private static void CopyTags(TagsInfo from, TagsInfo to)
        {
            to.Title = from.Title;
            to.Artist = from.Artist;
            to.Album = from.Album;
            to.Genre = from.Genre;
            to.Year = from.Year;
            to.Track = from.Track;
            to.Comment = from.Comment;
            // A new Artworks is built from the source's instead of assigning the same reference.
            to.Artworks = new Artworks(from.Artworks);
            to.ArtworkFileName = from.ArtworkFileName;
        }

        private static string ItemText(TagsInfo info, int number)
        {
            // For example, number 3 and title "Intro" give "3. Intro"; StoreItem compares this
            // text with the row to detect a changed title.
            return number + ". " + info.Title;
        }

        private void OnItemSelected(object sender, EventArgs e)
        {
            if (renaming)
            {
                return;
            }
            // The item being left is stored before current moves to the new selection.
            StoreItem();
            current = itemsList.SelectedIndex;
            ShowItem(current >= 0 ? edits[current] : null);
        }

        private void ShowItem(ConversionInfo info)
        {
            titleBox.Text = info != null ? info.Title : "";
            artistBox.Text = info != null ? info.Artist : "";
            albumBox.Text = info != null ? info.Album : "";
            genreBox.Text = info != null ? info.Genre : "";
            yearBox.Text = info != null ? info.Year : "";
            // The track is clamped to 0..9999 because a Value outside Minimum..Maximum throws
            // ArgumentOutOfRangeException; for example, track 12000 shows as 9999.
            trackBox.Value = info != null ? Math.Max(0, Math.Min(info.Track, (int)trackBox.Maximum)) : 0;
            commentBox.Text = info != null ? info.Comment : "";
            attachPictureCheck.Checked = info != null && info.AttachPicture;
            // The previous cover is disposed before the next one is loaded, so each switch frees
            // its bitmap.
            if (coverBox.Image != null)
            {
                coverBox.Image.Dispose();
                coverBox.Image = null;
            }
            string pictureFile = info == null ? null
                : !string.IsNullOrEmpty(info.ArtworkFileName) ? info.ArtworkFileName : info.Artworks.GetUsableArtworkFile();
            // File.Exists returns false for null, so with no item or no picture the box stays
            // empty.
            if (File.Exists(pictureFile))
            {
                // The loaded image is copied into a new Bitmap and then disposed, because
                // Image.FromFile keeps the file locked for as long as that image lives.
                using (Image image = Image.FromFile(pictureFile))
                {
                    coverBox.Image = new Bitmap(image);
                }
            }
        }

        private void StoreItem()
        {
            if (current < 0 || current >= edits.Count)
            {
                return;
            }
            ConversionInfo info = edits[current];
            info.Title = titleBox.Text;
            info.Artist = artistBox.Text;
            info.Album = albumBox.Text;
            info.Genre = genreBox.Text;
            info.Year = yearBox.Text;
            info.Track = (int)trackBox.Value;
            info.Comment = commentBox.Text;
            info.AttachPicture = attachPictureCheck.Checked;
            string text = ItemText(info, current + 1);
            // The row is rewritten only when its text differs, which means only when the title has
            // changed.
            if (!text.Equals(itemsList.Items[current]))
            {
                // Replacing the row's text may raise SelectedIndexChanged and move the selection; it is put back.
                int selected = itemsList.SelectedIndex;
                renaming = true;
                itemsList.Items[current] = text;
                itemsList.SelectedIndex = selected;
                renaming = false;
            }
        }

        private void OnAutoTagsButtonClick(object sender, EventArgs e)
        {
            // Saves the typed fields into the copy before outside code runs and possibly calls
            // Update.
            StoreItem();
            if (AutoTagsClicked != null)
            {
                AutoTagsClicked();
            }
        }
    }
}
