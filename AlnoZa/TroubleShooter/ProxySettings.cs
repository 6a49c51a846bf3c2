using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.TroubleShooter
{
    /// <summary>
    /// The proxy settings as the options form keeps them: the UseProxy choice, the manual
    /// proxy's address, port and login, the password stored encoded, and the system proxy's
    /// login mirroring the manual one.
    /// </summary>
    public class ProxySettings
    {
        public NetUtils.ProxyConfiguration Configuration;
        public string Address;
        public string Port;
        public string UserName;
        public string Password;

        public static ProxySettings Load(PropsProvider provider)
        {
            ProxySettings settings = new ProxySettings();
            settings.Configuration = (NetUtils.ProxyConfiguration)provider.get<int>(Defs.CommonPN.UseProxy.ToString(), 1);
            settings.Address = provider.getString(Defs.PN.ProxyAddress.ToString());
            settings.Port = provider.getString(Defs.PN.ProxyPort.ToString());
            settings.UserName = provider.getString(Defs.PN.ProxyUserName.ToString());
            settings.Password = ecdc.make(provider.getString(Defs.PN.ProxyPassword.ToString()), Defs.PN.ProxyPassword.ToString(), false);
            return settings;
        }

        public void Save(PropsProvider provider)
        {
            string passwd = ecdc.make(Password, Defs.PN.ProxyPassword.ToString(), true);
            provider.set(Defs.CommonPN.UseProxy.ToString(), (int)Configuration);
            provider.set(Defs.PN.ProxyAddress.ToString(), Address);
            provider.set(Defs.PN.ProxyPort.ToString(), Port);
            provider.set(Defs.PN.ProxyUserName.ToString(), UserName);
            provider.set(Defs.PN.ProxyPassword.ToString(), passwd);
            provider.set(Defs.PN.SystemProxyUserName.ToString(), UserName);
            provider.set(Defs.PN.SystemProxyPassword.ToString(), passwd);
        }
    }
}
