namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>
    /// The outcome of an activation. ErrorCode is the local error, ExtendedErrorCode the server's;
    /// WebServerActivationState is 1 when the server activated the key, and
    /// WebServerActivationInfo holds a SubscriptionMgrDefs.SActivationInfo value.
    /// </summary>
    public class ActivationResult
    {
        public int ErrorCode;
        public int ExtendedErrorCode;
        public int WebServerActivationState;
        public int WebServerActivationInfo;
        public int WebServerErrorCode;
    }
}
