namespace AlnoZa.Utils
{
    /// <summary>A combo entry with a string value (for example a separator) and the text it shows.</summary>
    public class NamedStr : ComboBoxItem<string>
    {
        public NamedStr(string value, string text)
            : base(value, text)
        {
        }
    }
}
