/*
 * Fills the options dialog's combo boxes and runs the registration step. Each Load method keeps
 * the combo's current selection if it has one, otherwise reads the stored value from provider,
 * then rebuilds the item texts and clamps the index to the new list. Registration runs in a
 * background DoWork handler that turns any exception into an ActivationResult.
 * AfterPerformRegistration then applies that result on the UI thread, unlocking the update and
 * connection settings only on success.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using AlnoZa.DialogForms;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.AdsHelper;
using AlnoZa.AppFxApi;
using System.Resources;
using Newtonsoft.Json;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        #region Methods

        private static void InitSeparatorMap()
        {
            // The map is static and shared, so it is cleared first and each call rebuilds exactly
            // these six entries.
            NamedValues.Clear();
            NamedValues.Add(StringResources.Underline, StringResources.Underline);
            NamedValues.Add(StringResources.Dot, StringResources.Dot);
            NamedValues.Add(StringResources.Comma, StringResources.Comma);
            NamedValues.Add(StringResources.Dash, StringResources.Dash);
            NamedValues.Add(StringResources.Space, StringResources.Space);
            NamedValues.Add("", StringResources.None);
        }

        private void InitVideoSiteCombo()
        {
            videoSiteCombo.Items.Clear();
            videoSiteCombo.Items.Add(VideoSite.NicoVideo.ToString());
            videoSiteCombo.SelectedIndex = 0;
        }

        private void LoadUpdateSettings()
        {
            // A combo that already has a selection keeps it when its item texts are rebuilt. Only
            // an unselected combo (-1) falls back to the stored value.
            int i = updateCheckCombo.SelectedIndex;
            if (i == -1)
            {
                i = provider.get<int>(Defs.PN.CheckForUpdatesIndex.ToString(), 0);
            }

            updateCheckCombo.Items.Clear();
            updateCheckCombo.Items.Add(FirstUpdateOptionText());
            updateCheckCombo.Items.Add(SecondUpdateOptionText());
            // Out-of-range indexes fall back to the first item. For example, a stored 5 with two
            // items gives index 0.
            updateCheckCombo.SelectedIndex = i >= 0 && i < updateCheckCombo.Items.Count ? i : 0;
            // The update-check choice can only be changed once the stored activation flag is true.
            updateCheckCombo.Enabled = provider.get<bool>(Defs.PN.IsActivated.ToString(), false);
        }

        /// <summary>
        /// Converts a stored cookie policy value into a cookie combo index. For example, 100 gives
        /// 1, 3 gives 4, and any value not listed gives 0.
        /// </summary>
        int MapCookiePolicy(int policy)
        {
            switch (policy)
            {
                case 0:
                    return 0;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
                case 4:
                    return 5;
                case 100:
                    return 1;
                default:
                    return 0;
            }
        }

        private void LoadCookiePolicy()
        {
            int i = cookiePolicyCombo.SelectedIndex;
            if (i == -1)
            {
                // Only the stored value goes through MapCookiePolicy, because a current
                // SelectedIndex is already a combo index.
                i = MapCookiePolicy(provider.get<int>(Defs.CommonPN.CookiePolicy.ToString(), 0));
            }

            cookiePolicyCombo.Items.Clear();
            cookiePolicyCombo.Items.Add(global::StringTable.StringTable.Get(48444));
            cookiePolicyCombo.Items.Add(global::StringTable.StringTable.Get(48478));
            cookiePolicyCombo.Items.Add(global::StringTable.StringTable.Get(48520));
            cookiePolicyCombo.Items.Add(global::StringTable.StringTable.Get(48538));
            cookiePolicyCombo.Items.Add(global::StringTable.StringTable.Get(48554));
            cookiePolicyCombo.Items.Add(global::StringTable.StringTable.Get(48562));
            // The six items added above give valid indexes 0 to 5, which covers every result of
            // MapCookiePolicy.
            cookiePolicyCombo.SelectedIndex = i >= 0 && i < cookiePolicyCombo.Items.Count ? i : 0;
        }

        private void LoadProxySettings()
        {
            int i = proxyTypeCombo.SelectedIndex;
            if (i == -1)
            {
                i = provider.get<int>(Defs.CommonPN.UseProxy.ToString(), 0);
            }

            proxyTypeCombo.Items.Clear();
            proxyTypeCombo.Items.Add(FirstProxyOptionText());
            proxyTypeCombo.Items.Add(SecondProxyOptionText());
            proxyTypeCombo.Items.Add(ThirdProxyOptionText());
            proxyTypeCombo.SelectedIndex = i >= 0 && i < proxyTypeCombo.Items.Count ? i : 0;
        }

        private void LoadClearHistory()
        {
            int i = ThemeCombo.SelectedIndex;
            if (i == -1)
            {
                // With no stored value, the default selection here is the second item (index 1),
                // not the first.
                i = provider.get<int>(Main.PropertyNames.ClearHistoryIndex.ToString(), 1);
            }

            ThemeCombo.Items.Clear();
            ThemeCombo.Items.Add(FirstClearHistoryOptionText());
            ThemeCombo.Items.Add(SecondClearHistoryOptionText());
            ThemeCombo.Items.Add(ThirdClearHistoryOptionText());
            ThemeCombo.SelectedIndex = i >= 0 && i < ThemeCombo.Items.Count ? i : 0;
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread, so it touches no controls. Its outcome is passed
        /// back only through e.Result.
        /// </summary>
        private void OnRegistrationWorkDoWork(object sender, DoWorkEventArgs e)
        {
            // When the argument is not ActivationData, e.Result stays null.
            if (e.Argument == null || !(e.Argument is ActivationData))
            {
                return;
            }

            ActivationData regData = (ActivationData)e.Argument;

            try
            {
                // When no performRegistration delegate is set, e.Result also stays null.
                if (performRegistration != null)
                {
                    e.Result = performRegistration(regData);
                }
            }
            catch (SubscriptionMgrException x)
            {
                // The subscription manager's own error codes are copied into the result, so the
                // caller sees the same failure as a normal result.
                ActivationResult res = new ActivationResult();
                res.ErrorCode = x.SystemError;
                res.ExtendedErrorCode = x.CustomError;
                e.Result = res;
                log.Debug(new StringBuilder("SubscriptionMgrException - Error code: ")
                    .Append(x.SystemError).Append(", custom error code: ")
                    .Append(x.CustomError).Append(" Details: ").Append(x.ToString()).ToString());
            }
            catch (Exception x)
            {
                // Any other exception is reported with the fixed code 100001 in both fields.
                ActivationResult res = new ActivationResult();
                res.ErrorCode = 100001;
                res.ExtendedErrorCode = 100001;
                e.Result = res;
                log.Debug("Exception - " + x.ToString());
            }
        }

        public void AfterPerformRegistration(ActivationResult res)
        {
            // When called from a worker thread, Invoke re-runs this method on the UI thread and
            // waits for it. The return then stops the worker thread from touching controls itself.
            if (InvokeRequired)
            {
                RegistrationResultHandler handler = new RegistrationResultHandler(AfterPerformRegistration);

                Invoke(handler, new object[] { res });

                return;
            }

            UpdateControlValues();

            log.Debug("WebServerActivationInfo: " + res.WebServerActivationInfo);
            // A nonzero ErrorCode takes priority, and ExtendedErrorCode is checked only when
            // ErrorCode is 0.
            int error = res.ErrorCode != 0 ? res.ErrorCode : res.ExtendedErrorCode;
            ShowActivationResult(res, this);
            SubscriptionHelper.GetRegistrationResultString(error);
            // Success needs both no error and web server activation state 1. Only then are the
            // connection limits raised and the default connection count saved to provider.
            if (error == 0 && res.WebServerActivationState == 1)
            {
                updateCheckCombo.Enabled = true;
                RetryCountUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
                RetryCountUpDown.Value = Main.DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION;
                provider.set(Main.PropertyNames.NumberOfConnections.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION);
                ThreadCountUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
                ThreadCountUpDown.Value = Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY;
            }

            // These two controls are re-enabled after every registration attempt, whether it
            // succeeded or failed.
            customFolderTextBox.Enabled = true;
            activateButton.Enabled = true;
        }
        #endregion
    }
}
