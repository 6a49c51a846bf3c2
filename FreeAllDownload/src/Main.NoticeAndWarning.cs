using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Resources;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// The "new version" notice above the download list, shown by CheckForUpdate when the
        /// server names a newer program version. It is the same notice OnUpdateCheckerComplete
        /// shows; both controls are forced visible because refreshLayout hides them unless the
        /// update checker itself found the update.
        /// </summary>
        private void ShowUpdateAvailableNotice()
        {
            refreshLayout();
            bottomPanel.Visible = true;
            statusLabel.Visible = true;
        }

        /// <summary>
        /// ActivateSubscription: the server accepted the key but reports that the key's limit of
        /// computers is reached.
        /// </summary>
        private void ShowWarning()
        {
            MessageBox.Show(this, CommonData.RegLimitExceeded, CommonData.PremiumMembership, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
