namespace AlnoZa.Utils
{
    /// <summary>An entry of a combo box: the value it stands for and the text it shows.</summary>
    public class ComboBoxItem<T>
    {
        private readonly string text;

        public ComboBoxItem(T value, string text)
        {
            Value = value;
            this.text = text;
        }

        public T Value { get; set; }

        public override string ToString()
        {
            return text;
        }
    }
}
