/*
 * Builds a Subscription from the key, hardware id, product id and licence file, and logs the
 * server, the product and any proxy. It then passes the subscription to an ActivationServerHandler
 * made for the given server and returns that handler's result. A new handler is created on each
 * call, so nothing but the log is kept between activations.
 */
using AlnoZa.SubscriptionMgr2.SubscriptionHandlers;
using AlnoZa.SubscriptionMgr2.Subscriptions;
using AlnoZa.Utils;

namespace AlnoZa.SubscriptionMgr2.SubscriptionControllers
{
    /// <summary>
    /// Activates a key on the licence server and reports the server's answer.
    /// </summary>
    public class SubscriptionController
    {
        private readonly ILogWriter log;

        public SubscriptionController(ILogWriter log)
        {
            this.log = log;
        }

        public ActivationResult activateSubscriptionOnServer(string sServerAddress, string sActivationKey, string sUserEmail,
                                                             string sHardwareId, string sProductId, string sProductVersion,
                                                             string sLicenseFile, string sProxyAddress, int nProxyPort,
                                                             string sProxyUserName, string sProxyPassword)
        {
            Subscription subscription = new Subscription(sActivationKey, sHardwareId, sProductId, sLicenseFile);
            // The proxy part is added only when an address is set; the proxy user name and
            // password are never written to the log.
            log.Debug("activateSubscriptionOnServer: " + sServerAddress + ", product " + sProductId
                      + (string.IsNullOrEmpty(sProxyAddress) ? "" : ", proxy " + sProxyAddress + ":" + nProxyPort));

            ActivationServerHandler handler = new ActivationServerHandler(sServerAddress);
            return handler.Activate(subscription);
        }
    }
}
