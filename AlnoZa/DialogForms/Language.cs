using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>An entry of the language list: the culture name and the language's name shown for it.</summary>
    public class Language
    {
        public Language(string cultureInfoName)
        {
            CultureInfoName = cultureInfoName;
        }

        public string CultureInfoName { get; private set; }

        public override string ToString()
        {
            return LocaleUtils.GetLanguageNameNoCountry(CultureInfoName);
        }
    }
}
