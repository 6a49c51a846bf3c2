/*
 * Small static helpers on OptionsForm take a control as object, cast it to the WinForms type they
 * need, and then set one property, hook one event handler, or end layout or initialization. Nested
 * types sit alongside them. FormInitializer is a LayoutAdjusterBase subclass. Its Init records the
 * starting heights, locations and maximum size of several controls of the owning OptionsForm. Its
 * AdjustOnDpiChange reapplies those stored values with fixed pixel offsets when the form's
 * horizontal DPI is above 96. OwnerForm must be set and Init must run before AdjustOnDpiChange,
 * because the adjustment adds to the stored values and not to the controls' current ones.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    partial class OptionsForm
    {
        /// <summary>
        /// Every helper casts its object argument directly, so passing a control of another type
        /// throws InvalidCastException. The event helpers also cast the handler, so a delegate of
        /// the wrong type fails the same way.
        /// </summary>
        internal static void SetPictureBoxTabStop(object e, bool m)
        {
            ((PictureBox)e).TabStop = m;
        }
        
        /// <summary>
        /// The handler is added, not substituted, so subscribing the same handler twice makes it
        /// run twice per value change.
        /// </summary>
        internal static void SubscribeNumericValueChanged(object e, object m)
        {
            ((NumericUpDown)e).ValueChanged += (EventHandler)m;
        }
        
        internal static void SetTabControlHotTrack(object e, bool m)
        {
            ((TabControl)e).HotTrack = m;
        }
        
        internal static void SetTabSelectedIndex(object e, int m)
        {
            ((TabControl)e).SelectedIndex = m;
        }
        
        /// <summary>
        /// WinForms clicks the AcceptButton when Enter is pressed on the form, and clicks the
        /// button set by SetFormCancelButton when Escape is pressed.
        /// </summary>
        internal static void SetFormAcceptButton(object e, object m)
        {
            ((Form)e).AcceptButton = (IButtonControl)m;
        }
        
        internal static void SetContainerAutoScaleMode(object e, AutoScaleMode m)
        {
            ((ContainerControl)e).AutoScaleMode = m;
        }
        
        internal static void SetFormCancelButton(object e, object m)
        {
            ((Form)e).CancelButton = (IButtonControl)m;
        }
        
        /// <summary>
        /// Returns the live ControlCollection typed as object, so callers must cast it back to
        /// Control.ControlCollection before adding or removing children.
        /// </summary>
        internal static object GetControlChildren(object e)
        {
            return ((Control)e).Controls;
        }
        
        /// <summary>
        /// With KeyPreview true, key events raised on the form, such as a KeyUp hooked through
        /// SubscribeControlKeyUp, fire before the focused control gets the key.
        /// </summary>
        internal static void SetFormKeyPreview(object e, bool m)
        {
            ((Form)e).KeyPreview = m;
        }
        
        internal static void SetFormMinimizeBox(object e, bool m)
        {
            ((Form)e).MinimizeBox = m;
        }
        
        internal static void SetControlName(object e, object m)
        {
            ((Control)e).Name = (string)m;
        }
        
        internal static void SetFormShowInTaskbar(object e, bool m)
        {
            ((Form)e).ShowInTaskbar = m;
        }
        
        internal static void SubscribeFormActivated(object e, object m)
        {
            ((Form)e).Activated += (EventHandler)m;
        }
        
        /// <summary>
        /// Takes a FormClosingEventHandler rather than a plain EventHandler, so the handler can set
        /// Cancel to keep the form open.
        /// </summary>
        internal static void SubscribeFormClosing(object e, object m)
        {
            ((Form)e).FormClosing += (FormClosingEventHandler)m;
        }
        
        internal static void SubscribeFormLoad(object e, object m)
        {
            ((Form)e).Load += (EventHandler)m;
        }
        
        internal static void SubscribeFormShown(object e, object m)
        {
            ((Form)e).Shown += (EventHandler)m;
        }
        
        internal static void SubscribeControlKeyUp(object e, object m)
        {
            ((Control)e).KeyUp += (KeyEventHandler)m;
        }
        
        /// <summary>
        /// With true, any pending layout runs at once. With false, only the suspension is lifted
        /// and layout waits for the next PerformLayout call.
        /// </summary>
        internal static void ResumeControlLayout(object e, bool m)
        {
            ((Control)e).ResumeLayout(m);
        }
        
        internal static void PerformControlLayout(object e)
        {
            ((Control)e).PerformLayout();
        }
        
        /// <summary>
        /// Closes a BeginInit on a component that implements ISupportInitialize. Any other object
        /// throws here.
        /// </summary>
        internal static void EndSupportInitialization(object e)
        {
            ((ISupportInitialize)e).EndInit();
        }
        
        /// <summary>
        /// Makes the same ResumeLayout call as ResumeControlLayout.
        /// </summary>
        internal static void ResumeControlLayoutFlag(object e, bool m)
        {
            ((Control)e).ResumeLayout(m);
        }
        
        internal static void PerformControlLayoutRefresh(object e)
        {
            ((Control)e).PerformLayout();
        }
        
        private enum VideoSite
        {
            /// <summary>
            /// Private, so only OptionsForm code can use it. NicoVideo is 0 and DailyMotion is 1.
            /// </summary>
            NicoVideo,
            DailyMotion
        }
        
        private delegate void RegistrationResultHandler(ActivationResult res);
        private class FormInitializer : LayoutAdjusterBase
        {
            /// <summary>
            /// Typed as object, but both overrides cast it to OptionsForm, and AdjustOnDpiChange
            /// also casts it to LocalizableForm, so it must hold a form of both types.
            /// </summary>
            public object OwnerForm;
            
            /// <summary>
            /// These baselines come from Init, and AdjustOnDpiChange always adds its offsets to
            /// them, so repeated DPI changes give the same sizes instead of growing each time.
            /// </summary>
            private int aodControlHeight;
            
            private int ayControlHeight;
            
            private int qmeControlHeight;
            
            private Size maximumSize;
            
            private Point locationOne;
            
            private Point locationTwo;
            
            private Point locationThree;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Init(Form e = null)
            {
                base.Init(e);
                OptionsForm form = (OptionsForm)OwnerForm;
                aodControlHeight = GetControlHeight(form.PresetListView);
                ayControlHeight = GetControlHeight(form.ListHintLabel);
                qmeControlHeight = GetControlHeight(form.FirstHintLabel);
                locationOne = GetControlLocation(form.SecondHintLabel);
                locationTwo = GetControlLocation(form.activateButton);
                locationThree = GetControlLocation(form.activationKeyTextBox);
                maximumSize = GetControlMaximumSize(form.subscriptionLinkLabel);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void AdjustOnDpiChange()
            {
                OptionsForm form = (OptionsForm)OwnerForm;
                // 96 DPI is the Windows 100% scale. At 120 DPI (125%) highDpi is true, and at
                // exactly 96 it is false.
                bool highDpi = ((LocalizableForm)OwnerForm).dpiX > 96f;
                // This runs before the early return, so scrolling is turned off at 96 DPI and on
                // above it. Heights and positions are only changed on the high-DPI path.
                SetListViewScrollable(form.PresetListView, highDpi);
                if (!highDpi)
                {
                    return;
                }
                // For example, a stored height of 100 becomes 109, and calling again still gives
                // 109.
                SetControlHeight(form.PresetListView, aodControlHeight + 9);
                SetControlHeight(form.ListHintLabel, ayControlHeight + 9);
                SetControlHeight(form.FirstHintLabel, qmeControlHeight + 9);
                SetControlLocation(form.SecondHintLabel, new Point(locationOne.X, locationOne.Y + 9));
                // Only Y changes here: the activate button moves down 1 pixel and the activation
                // key box 2 pixels, while X keeps its stored value.
                SetControlLocation(form.activateButton, new Point(locationTwo.X, locationTwo.Y + 1));
                SetControlLocation(form.activationKeyTextBox, new Point(locationThree.X, locationThree.Y + 2));
                // The stored width is kept and only the maximum height grows, by 4 pixels.
                SetControlMaximumSize(form.subscriptionLinkLabel, new Size(maximumSize.Width, maximumSize.Height + 4));
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetControlHeight(object e)
            {
                // This and the other getters and setters below cast with no check, like the
                // helpers of the outer class.
                return ((Control)e).Height;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Point GetControlLocation(object e)
            {
                return ((Control)e).Location;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Size GetControlMaximumSize(object e)
            {
                return ((Control)e).MaximumSize;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetListViewScrollable(object e, bool m)
            {
                ((ListView)e).Scrollable = m;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlHeight(object e, int m)
            {
                ((Control)e).Height = m;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlLocation(object e, Point m)
            {
                ((Control)e).Location = m;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlMaximumSize(object e, Size m)
            {
                ((Control)e).MaximumSize = m;
            }
        }
        public enum LinkType
        {
            BuySubscription,
            InstallToolbar
        }
        public enum NamePart
        {
            /// <summary>
            /// NamePart values run from Numbering 0 to ResolutionStandard 5, with DownloadDate 2
            /// declared before UploadDate 3.
            /// </summary>
            Numbering,
            Title,
            DownloadDate,
            UploadDate,
            Author,
            ResolutionStandard
        }
        public delegate ActivationResult PerformRegistrationDelegate(ActivationData data);
        public enum TabType
        {
            /// <summary>
            /// TabType values run from Premium 0 to Accounts 7, with General 1.
            /// </summary>
            Premium,
            General,
            Output,
            Filename,
            Tags,
            Advanced,
            Proxy,
            Accounts
        }
    }
}
