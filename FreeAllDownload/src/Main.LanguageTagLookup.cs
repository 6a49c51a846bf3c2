/*
 * Switches the UI language and fills audio tags for a converted file from an analysis run on a
 * worker thread. StartTagging shows a progress form modally while TagWorkerThreadEntry runs
 * ProcessConversionTags. That method analyzes the output file into a DictHelper and passes the
 * result code to HandleTagResult. HandleTagResult moves onto the UI thread, copies the found
 * entries into the item's TagsInfo through TaggingFinished and CopyEntriesToTags, and reports
 * nonzero codes. The tagsForm2 field is shared between the starting method and the worker, which
 * closes it. Language selection updates the check marks in the language menu, relabels the popular
 * menu and stores the chosen culture.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Globalization;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.RockIdHelper;
using AlnoZa.RockId_EXTERN;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Does nothing when the requested culture name equals the current UI culture name. Menu
        /// items are matched by a string Tag equal to a culture name, and if several match, the
        /// last one wins. A culture with no item leaves no box checked but is still applied and
        /// stored.
        /// </summary>
        private void SelectLanguageMenuItem(string culture)
        {
            if(Log.IsTraceEnabled)
            {
                Log.Trace("SelectLanguageMenuItem: " + culture);
            }
            string current = Thread.CurrentThread.CurrentUICulture.Name;
            if(string.Equals(culture, current))
            {
                return;
            }
            int oldIdx = -1;
            int newIdx = -1;
            for(int idx = 0; idx < this.languageMenuItem.DropDownItems.Count; idx++)
            {
                if((this.languageMenuItem.DropDownItems[idx].Tag as string) == current)
                {
                    oldIdx = idx;
                }
                if((this.languageMenuItem.DropDownItems[idx].Tag as string) == culture)
                {
                    newIdx = idx;
                }
            }
            ToolStripMenuItem oldItem = oldIdx >= 0 ? this.languageMenuItem.DropDownItems[oldIdx] as ToolStripMenuItem : null;
            if(oldItem != null)
            {
                oldItem.Checked = false;
            }
            ToolStripMenuItem newItem = newIdx >= 0 ? this.languageMenuItem.DropDownItems[newIdx] as ToolStripMenuItem : null;
            if(newItem != null)
            {
                newItem.Checked = true;
            }
            // The culture is stored only after it has been applied to all forms.
            this.ApplyLanguageAndRefreshPopularMenu(culture);
            locMgr.WriteCurrentCulture();
        }

        /// <summary>
        /// Labels come from each item's PopularListItem, and items with any other Tag are left as
        /// they are. For LatestFunny and Latest the localized text has no placeholder, so the title
        /// is dropped. Every other category shows "Most popular: " followed by the title, and that
        /// prefix is not localized.
        /// </summary>
        private void ApplyLanguageAndRefreshPopularMenu(string culture)
        {
            locMgr.ApplyCultureForAll(culture);
            AlnoZa.Utils.MediaFormatHelper.PopularListItem item;
            foreach(ToolStripItem i in this.popularMenu.DropDownItems)
            {
                item = i.Tag as AlnoZa.Utils.MediaFormatHelper.PopularListItem;
                if(item == null)
                {
                    continue;
                }
                i.Text = string.Format(item.Category == AlnoZa.Utils.MediaFormatHelper.PopularListCategory.LatestFunny ? this.lt("Latest & funny") : (item.Category == AlnoZa.Utils.MediaFormatHelper.PopularListCategory.Latest ? this.lt("Latest") : "Most popular: {0}"), item.Title);
            }
        }

        private void ProcessConversionTags(ConversionItem item)
        {
            DictHelper f = null;
            if(File.Exists(item.OutFilePath))
            {
                f = new DictHelper();
            }
            else
            {
                return;
            }
            int r = 0;
            RockIdHelper m = new RockIdHelper();
            // Analyze runs on the worker thread, and its return code drives the messages in
            // HandleTagResult.
            r = m.Analyze(item.OutFilePath, f);
            // Any exception raised while the tags are handled, including ones thrown on the UI
            // thread through Invoke, is swallowed here so that the progress form below is still
            // closed.
            try
            {
                this.HandleTagResult(item.Info as TagsInfo, r, f, false);
            }
            catch(Exception)
            {
            }
            // The worker closes the progress form itself; StartTagging creates it before the thread
            // starts and shows it modally after.
            if(this.tagsForm2 != null)
            {
                this.tagsForm2.CloseForm();
            }
        }

        /// <summary>
        /// Thread entry point; the argument is the ConversionItem passed to Thread.Start.
        /// </summary>
        private void TagWorkerThreadEntry(object ConvItem)
        {
            Log.Debug("Main.SetupConvItemThread: begin");
            this.ProcessConversionTags(ConvItem as ConversionItem);
            Log.Debug("Main.SetupConvItemThread: end");
        }

        private void StartTagging(ConversionItem convItem)
        {
            Thread t;
            if(!File.Exists(convItem.OutFilePath))
            {
                return;
            }
            // The form is created before the thread starts so that the worker, however fast, closes
            // this form; ShowModal blocks here until the worker closes it at the end of
            // ProcessConversionTags.
            this.tagsForm2 = new GettingTagsForm(this.GetTagsForm());
            t = new Thread(new ParameterizedThreadStart(this.TagWorkerThreadEntry));
            t.Start(convItem);
            this.tagsForm2.ShowModal(Path.GetFileName(convItem.OutFilePath));
        }

        /// <summary>
        /// Invoke is synchronous, so the worker waits here until the UI thread has copied the tags
        /// and any message box is closed. Tags are copied whatever the code. A code of 0 or the
        /// silent flag ends the call with no message or log. Codes 1288 and 1289 show no message
        /// but are still logged, and other nonzero codes show one of two messages.
        /// </summary>
        private void HandleTagResult(TagsInfo ad, int e, DictHelper f, bool silent)
        {
            if(this.InvokeRequired)
            {
                this.Invoke(new TagsErrorHandler(this.HandleTagResult), new object[] { ad, e, f, silent });
                return;
            }
            this.TaggingFinished(ad, f);
            if(e == 0)
            {
                return;
            }
            if(silent)
            {
                return;
            }
            switch(e)
            {
                case 1287:
                    MessageBox.Show(this.GetTagsForm(), dvs.S500145, dvs.S500082);
                    break;
                case 1288:
                case 1289:
                    break;
                default:
                    MessageBox.Show(this.GetTagsForm(), dvs.S500146, dvs.S500082);
                    break;
            }
            Log.Error("TryToSaveTags() ad.Title = " + ad.Title + ", retCode = " + e);
        }

        /// <summary>
        /// Nothing happens unless both a TagsInfo and analysis results exist. While the tags form
        /// is visible, a new TagsInfo built from ad is filled and shown in that form instead of ad
        /// itself.
        /// </summary>
        private void TaggingFinished(TagsInfo ad, DictHelper f)
        {
            if(ad == null || f == null)
            {
                return;
            }
            if(this.GetTagsForm().Visible)
            {
                ad = new TagsInfo(ad);
            }
            this.CopyEntriesToTags(f, ad);
        }

        /// <summary>
        /// Each entry overwrites its tag field only when the value is non-empty, so existing tags
        /// survive missing results. The Release entry is stored as the album.
        /// </summary>
        private void CopyEntriesToTags(DictHelper e, TagsInfo m)
        {
            if(e == null)
            {
                return;
            }
            string b = e.FindEntry(RockIdEntryIds.Artist.ToString()).GetValue();
            if(b != null && b.Length > 0)
            {
                m.Artist = b;
            }
            string c = e.FindEntry(RockIdEntryIds.Track.ToString()).GetValue();
            if(c != null && c.Length > 0)
            {
                m.Title = c;
            }
            string year = e.FindEntry(RockIdEntryIds.Release.ToString()).GetValue();
            if(year != null && year.Length > 0)
            {
                m.Album = year;
            }
            string genre = e.FindEntry(RockIdEntryIds.ReleaseGenre.ToString()).GetValue();
            if(genre != null && genre.Length > 0)
            {
                m.Genre = genre;
            }
            string dt_str = e.FindEntry(RockIdEntryIds.ReleaseDate.ToString()).GetValue();
            DateTime dt;
            if(dt_str != null && dt_str.Length > 0)
            {
                // The date is read with the current culture, then the invariant culture, then as a
                // bare year; text that cannot be read is ignored. Only the year is kept, so
                // "2004-05-01" gives "2004".
                int yr;
                if(DateTime.TryParse(dt_str, out dt) || DateTime.TryParse(dt_str, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                {
                    m.Year = dt.Year.ToString();
                }
                else if(int.TryParse(dt_str, NumberStyles.Integer, CultureInfo.InvariantCulture, out yr) && yr > 0)
                {
                    m.Year = yr.ToString();
                }
            }
            // int.TryParse fails on null or non-numeric text, and zero or negative track numbers
            // are ignored, so "7" sets track 7 and "0" leaves the track unchanged.
            string track = e.FindEntry(RockIdEntryIds.TrackNumber.ToString()).GetValue();
            int tr;
            if(int.TryParse(track, out tr))
            {
                if(tr > 0)
                {
                    m.Track = tr;
                }
            }
            string artworkFileUrl = e.FindEntry(RockIdEntryIds.ReleaseArtworkUrl.ToString()).GetValue();
            PictureBox pb;
            string fileName;
            if(artworkFileUrl != null && artworkFileUrl.Length > 0)
            {
                // PictureBox.Load fetches the image at that location synchronously. The picture is
                // then written to disk, and it is registered as the original artwork only if the
                // returned path exists.
                pb = new PictureBox();
                pb.Load(artworkFileUrl);
                fileName = this.SaveArtworkToFile(pb.Image);
                if(File.Exists(fileName))
                {
                    m.Artworks.Add(ArtworkType.Original, fileName);
                    m.Artworks.UsableArtwork = ArtworkType.Original;
                    m.ArtworkFileName = fileName;
                }
            }
            // The form shows the filled tags only while it is visible; otherwise the fields are
            // set on m alone.
            if(this.GetTagsForm().Visible)
            {
                this.GetTagsForm().Update(m);
            }
        }

        /// <summary>
        /// Returns the TagsInfo of the first conversion whose output path equals inFile, using
        /// ordinal, case-sensitive comparison. For multi-items only the sub-items are searched, and
        /// null means no match.
        /// </summary>
        private TagsInfo FindTagsForFile(string inFile)
        {
            TagsInfo ti;
            DliItemInfo dlii;
            foreach(DliItem dli in this.downloadList.Items)
            {
                dlii = dli.UserData as DliItemInfo;
                if(dli.IsMultiItem)
                {
                    foreach(DliItem dli2 in dlii.SubItems)
                    {
                        DliItemInfo subInfo = dli2.UserData as DliItemInfo;
                        if(subInfo.ConvItem != null)
                        {
                            if(string.Equals(subInfo.ConvItem.OutFilePath, inFile))
                            {
                                ti = subInfo.ConvItem.Info as TagsInfo;
                                return ti;
                            }
                        }
                    }
                }
                else
                {
                    if(dlii.ConvItem != null)
                    {
                        if(string.Equals(dlii.ConvItem.OutFilePath, inFile))
                        {
                            ti = dlii.ConvItem.Info as TagsInfo;
                            return ti;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the saved file's path, or null when there is no image, no usable folder or the
        /// save fails.
        /// </summary>
        private string SaveArtworkToFile(Image img)
        {
            if(img == null)
            {
                return null;
            }
            string df = this.GetProvider().getString(Defs.PN.OutputFolder.ToString());
            string bn;
            // A missing configured folder is created. Any failure, including a null setting that
            // makes CreateDirectory throw, falls back to the path from
            // FileUtils.GetMyVideoFolderPath.
            try
            {
                if(!Directory.Exists(df))
                {
                    Directory.CreateDirectory(df);
                }
            }
            catch
            {
                df = FileUtils.GetMyVideoFolderPath();
            }
            // These two checks stop when the folder path, fallback included, is empty or still
            // does not exist.
            if(string.IsNullOrEmpty(df))
            {
                return null;
            }
            if(!Directory.Exists(df))
            {
                return null;
            }
            // The base name is cover.jpg in that folder, and AppendIndexToFileName adjusts it
            // before saving.
            bn = string.Format("{0}\\cover.jpg", df);
            bn = FileUtils.AppendIndexToFileName(bn);
            try
            {
                img.Save(bn);
                return bn;
            }
            catch
            {
                return null;
            }
        }
    }
}
