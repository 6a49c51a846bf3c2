/*
 * Carries the seven values needed for an activation as public fields. The constructor sets them
 * once, in parameter order, and they stay writable afterwards.
 */
namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>What the user gives to activate: the key, this machine's id and the product.</summary>
    public class ActivationData
    {
        public string sActivationKey;
        public string sHardwareId;
        public string sUserName;
        public string sUserEmail;
        public string sProductId;
        public string sProductVersion;
        public string sLanguage;

        /// <summary>
        /// All arguments are strings and are stored as given, without checks, so a swapped argument
        /// goes unnoticed.
        /// </summary>
        public ActivationData(string sActivationKey, string sHardwareId, string sUserName, string sUserEmail,
                              string sProductId, string sProductVersion, string sLanguage)
        {
            this.sActivationKey = sActivationKey;
            this.sHardwareId = sHardwareId;
            this.sUserName = sUserName;
            this.sUserEmail = sUserEmail;
            this.sProductId = sProductId;
            this.sProductVersion = sProductVersion;
            this.sLanguage = sLanguage;
        }
    }
}
