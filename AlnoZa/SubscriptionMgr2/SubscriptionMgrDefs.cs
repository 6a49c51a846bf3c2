namespace AlnoZa.SubscriptionMgr2
{
    public static class SubscriptionMgrDefs
    {
        /// <summary>Why the server did or did not activate a key.</summary>
        public enum SActivationInfo
        {
            NotActivated = 0,
            HidLimit = 1,
            Expired = 2
        }
    }
}
