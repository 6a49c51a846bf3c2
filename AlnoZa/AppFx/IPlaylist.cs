using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// The dialog that lists the videos of one playlist item, lets the user pick which of them to
    /// download and in which format, and follows their download.
    /// </summary>
    public interface IPlaylist
    {
        DialogResult ShowDialog();

        DialogResult ShowDialog(IWin32Window owner);

        /// <summary>Shows the playlist of item; output folder, presets and conversion preset come from the caller.</summary>
        DialogResult ShowDialog(DliItem item, string strOutputFolder, IList<Preset> presets, Preset convPreset = null);

        void DisableVideoItem(DliItem itemToDisable);

        void ChangeItemStateToFailed(DliItem failedItem);

        IList<DliItem> GetSelectedVideoItems();

        /// <summary>Locks the dialog's checks and options when taskId is the playlist it shows.</summary>
        void DisableControls(UInt64 taskId);
    }
}
