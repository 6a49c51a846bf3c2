namespace AlnoZa.SubscriptionMgr2.Subscriptions
{
    /// <summary>One activation request: the key for this machine and product, and the licence file it is for.</summary>
    public class Subscription
    {
        public readonly string ActivationKey;
        public readonly string HardwareId;
        public readonly string ProductId;
        public readonly string LicenseFile;

        public Subscription(string activationKey, string hardwareId, string productId, string licenseFile)
        {
            ActivationKey = activationKey;
            HardwareId = hardwareId;
            ProductId = productId;
            LicenseFile = licenseFile;
        }
    }
}
