/*
 * Fills the GPU-acceleration part of the options form from stored settings.
 * LoadAccelerationOptions reads the transcoder type, its availability and a forbid flag from the
 * settings provider, sets the hardware-encoding checkbox and hint link from them, then calls
 * UpdateGpuStatus and ShowActivationIcon. UpdateGpuStatus re-reads the type and availability to
 * choose a vendor icon and a vendor label for the checkbox. Both icon methods build resource names
 * from SmallImagePrefix and load them as bitmaps from the assembly that holds CommonData.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Text;
using System.Windows.Forms;

using AlnoZa.DialogForms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.AppFx;
using AlnoZa.Resources;
using AlnoZa.Resources.Linguist.App;


using System.Reflection;
using AlnoZa.VideoFileToIPOD_EXTERN;


namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        /// <summary>
        /// Shared start of embedded resource names; callers append an image name and an extension,
        /// e.g. "register" + ".png".
        /// </summary>
        private const string SmallImagePrefix = "AlnoZa.Resources.CommonData.humane_skins_64.HumaneSkin.build.noskin.Assets.small_image.small_image_";

        private void LoadAccelerationOptions()
        {
            // Retry and thread counts share one upper limit taken from Main.
            RetryCountUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
            ThreadCountUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;

            EGpuTranscoder gpuTranscoderID = (EGpuTranscoder)provider.get<int>(AlnoZa.AppFxApi.Defs.PN.TranscoderAvailableType.ToString(), 0);

            SystemHelper.ETranscoderAvailability transcoderAvailability = (SystemHelper.ETranscoderAvailability)provider.get<int>(AlnoZa.AppFxApi.Defs.PN.TranscoderAvailability.ToString(), -1);

            bool bForbidAcceleratedEncoding = provider.get<bool>(AlnoZa.AppFxApi.Defs.PN.ForbidAccelerateEncodingOption.ToString(), false);

            // Acceleration counts as usable only when it is not forbidden, the stored availability
            // equals kAvailable and the stored GPU type is not kGpu_None.
            bool bIsTranscoderAvailable = !bForbidAcceleratedEncoding && transcoderAvailability == SystemHelper.ETranscoderAvailability.kAvailable && gpuTranscoderID != EGpuTranscoder.kGpu_None;

            // A stored AccelerateEncoding of true is ignored when acceleration is not usable, so
            // the box is never checked while disabled.
            accelerateEncodingCheckBox.Checked = bIsTranscoderAvailable && provider.get<bool>(AlnoZa.AppFxApi.Defs.PN.AccelerateEncoding.ToString());
            accelerateEncodingCheckBox.Enabled = bIsTranscoderAvailable;

            gpuHintLinkLabel.Visible = !bIsTranscoderAvailable;

            UpdateGpuStatus();
            ShowActivationIcon(true);
        }

        private void UpdateGpuStatus()
        {
            SystemHelper.ETranscoderAvailability transcoderAvailability = (SystemHelper.ETranscoderAvailability)provider.get<int>(AlnoZa.AppFxApi.Defs.PN.TranscoderAvailability.ToString(), -1);
            EGpuTranscoder gpuTranscoderID = (EGpuTranscoder)provider.get<int>(AlnoZa.AppFxApi.Defs.PN.TranscoderAvailableType.ToString(), 0);

            string imageName = SmallImagePrefix;
            // Only CUDA and ATI map to an icon; any other type sets imageName to null, which hides
            // the picture box below.
            if (gpuTranscoderID == EGpuTranscoder.kGpu_CUDA)
            {
                imageName += "nvidia_graphics_card";
            }
            else if (gpuTranscoderID == EGpuTranscoder.kGpu_ATI)
            {
                imageName += "AMD_graphics_card";
            }
            else
            {
                imageName = null;
            }

            gpuIconPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;

            if (String.IsNullOrEmpty(imageName))
            {
                gpuIconPictureBox.Visible = false;
            }
            else
            {
                // An unavailable transcoder selects the "_2" image, e.g. CUDA that is not
                // available loads small_image_nvidia_graphics_card_2.jpg.
                string suffix = transcoderAvailability == SystemHelper.ETranscoderAvailability.kAvailable ? "" : "_2";
                gpuIconPictureBox.Image = new Bitmap(typeof(CommonData).Assembly.GetManifestResourceStream(imageName + suffix + ".jpg"));
            }

            if (gpuTranscoderID == EGpuTranscoder.kGpu_ATI)
            {
                accelerateEncodingCheckBox.Text = Strings.GetString(StringsDefs.HardwareEncoding) + " (ATI)";
            }
            else if (gpuTranscoderID == EGpuTranscoder.kGpu_CUDA)
            {
                accelerateEncodingCheckBox.Text = Strings.GetString(StringsDefs.HardwareEncoding) + " (NVIDIA)";
            }
            else
            {
                accelerateEncodingCheckBox.Text = Strings.GetString(StringsDefs.HardwareEncoding);
            }
        }

        private void ShowActivationIcon(bool activated)
        {
            activationPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            // Unlike the GPU icons, the inactive variant appends "2" without an underscore, giving
            // register.png or register2.png.
            activationPictureBox.Image = new Bitmap(typeof(CommonData).Assembly.GetManifestResourceStream(SmallImagePrefix + "register" + (activated ? "" : "2") + ".png"));
        }
    }
}
