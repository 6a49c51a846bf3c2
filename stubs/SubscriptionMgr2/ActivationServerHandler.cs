// Stand-in for the licence server's side of AlnoZa.SubscriptionMgr2 (the activation web service): no licence server exists here, so every activation request is refused and nothing can be activated.
using AlnoZa.SubscriptionMgr2.Subscriptions;

namespace AlnoZa.SubscriptionMgr2.SubscriptionHandlers
{
    /// <summary>Sends an activation request to the licence server and turns its answer into an ActivationResult.</summary>
    public class ActivationServerHandler
    {
        private readonly string serverAddress;

        public ActivationServerHandler(string serverAddress)
        {
            this.serverAddress = serverAddress;
        }

        /// <summary>The server refuses every key: the key is not activated and no licence file is written.</summary>
        public ActivationResult Activate(Subscription subscription)
        {
            ActivationResult result = new ActivationResult();
            result.ErrorCode = SubscriptionHelper.kErrActivationRefused;
            result.ExtendedErrorCode = SubscriptionHelper.kErrActivationRefused;
            result.WebServerActivationState = 0;
            result.WebServerActivationInfo = (int)SubscriptionMgrDefs.SActivationInfo.NotActivated;
            result.WebServerErrorCode = SubscriptionHelper.kErrActivationRefused;
            return result;
        }
    }
}
