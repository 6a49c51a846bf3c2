using System;

namespace FreeAllDownload
{
    public partial class OptionsForm : AlnoZa.DialogForms.OptionsFormBase
    {
        #region Event handlers
        #region HandleItemChecked
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleItemChecked(object e, System.Windows.Forms.ItemCheckedEventArgs m)
        {
            switch ((int)m.Item.Tag)
            {
                case 0:
                    confirmCheck.Enabled = m.Item.Checked;
                    autoStartCheck.Enabled = m.Item.Checked;
                    FirstOptionItem.Checked = m.Item.Checked;
                    break;
                case 1:
                    SecondOptionItem.Checked = m.Item.Checked;
                    break;
                case 2:
                    FourthOptionItem.Checked = m.Item.Checked;
                    break;
                case 3:
                    ThirdOptionItem.Checked = m.Item.Checked;
                    break;
                case 4:
                    FifthOptionItem.Checked = m.Item.Checked;
                    break;
                case 5:
                    SixthOptionItem.Checked = m.Item.Checked;
                    break;
            }
            this.OnRefreshRequested(e, m);
        }

        #endregion HandleItemChecked

        #region OnResetClicked
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnResetClicked(object e, System.EventArgs m)
        {
            this.RefreshOptionCheckBoxes();
        }

        #endregion OnResetClicked

        #region OnHelpLinkClicked
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnHelpLinkClicked(object e, System.EventArgs m)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(StringTable.GetHiddenString(51466), StringTable.GetHiddenString(51486));
                psi.UseShellExecute = true;
                System.Diagnostics.Process.Start(psi);
            }
            catch
            {
            }
        }

        #endregion OnHelpLinkClicked

        #region OnLimitCheckChanged
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnLimitCheckChanged(object e, System.EventArgs m)
        {
            BufferSizeUpDown.Enabled = BufferEnabledCheck.Checked;
        }

        #endregion OnLimitCheckChanged

        #region OnRefreshClicked
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnRefreshClicked(object e, System.EventArgs m)
        {
            InitializeTitleLabel();
        }

        #endregion OnRefreshClicked

        #region OnPresetChanged
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPresetChanged(object e, System.EventArgs m)
        {
            QualityCombo.Enabled = CodecCombo.SelectedIndex == CodecCombo.Items.Count - 1;
        }

        #endregion OnPresetChanged

        #region OnExclusiveCheckChanged
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnExclusiveCheckChanged(object e, System.EventArgs m)
        {
            if (this.keepOpenCheck.Checked)
            {
                if (notifyCheck.Checked)
                {
                    notifyCheck.Checked = false;
                }
            }
        }

        #endregion OnExclusiveCheckChanged

        #region OnKeepOpenCheckChanged
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnKeepOpenCheckChanged(object e, System.EventArgs m)
        {
            if (this.notifyCheck.Checked)
            {
                if (keepOpenCheck.Checked)
                {
                    keepOpenCheck.Checked = false;
                }
            }
        }

        #endregion OnKeepOpenCheckChanged

        #region OnIdleClick
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnIdleClick(object e, System.EventArgs m)
        {
        }

        #endregion OnIdleClick

        #region OnSpareClick
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSpareClick(object e, System.EventArgs m)
        {
        }

        #endregion OnSpareClick

        #endregion Event handlers
        #region Dispose
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Dispose
    }
}
