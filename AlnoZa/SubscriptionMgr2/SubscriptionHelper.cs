using AlnoZa.Resources;
using AlnoZa.Utils;

namespace AlnoZa.SubscriptionMgr2
{
    public static class SubscriptionHelper
    {
        /// <summary>An unexpected failure on this side (the forms report it with this code).</summary>
        public const int kErrUnexpected = 100001;
        /// <summary>The licence server did not accept the key.</summary>
        public const int kErrActivationRefused = 100002;

        /// <summary>The licence file's name in the program's data folder.</summary>
        public const string NewSubscriptionFileName = "subscription.lic";

        /// <summary>The licence server's address (under the program's service root).</summary>
        public static readonly string ActivationAddress = DvsUrls.CompanyRootUrl + "activate/";

        /// <summary>The message for a registration result code.</summary>
        public static string GetRegistrationResultString(int code)
        {
            switch (code)
            {
                case 0:
                    return CommonData.RegistrationIsComplete;
                case kErrActivationRefused:
                    return CommonData.WrongActivationKey;
                default:
                    return CommonData.SystemError + " (" + code + ")";
            }
        }
    }
}
