/*
 * Supplies the product's about link and error texts: the error text is the product's human name
 * plus a fixed phrase, and the shared lookup returns its key unchanged except for one browser key.
 */
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    public enum ResKey { PRODUCT_ERROR }

    /// <summary>The product's own texts and its page.</summary>
    public static class Resources
    {
        public static string AboutLinkUrl
        {
            get { return DvsUrls.CompanyRootUrl; }
        }

        public static string GetString(string productId, ResKey key)
        {
            // The key is not read, so every ResKey value gives this same text.
            return Programs.GetHumanName(productId) + ": could not open the page ";
        }
    }

    /// <summary>Texts shared by the maker's programs, by key.</summary>
    public static class Res
    {
        public static class Common
        {
            public static string GetString(string key)
            {
                return key == "ERROR_OPEN_DEFAULT_BRWOSER" ? " in the default browser" : key;
            }
        }
    }
}
