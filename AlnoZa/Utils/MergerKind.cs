namespace AlnoZa.Utils
{
    /// <summary>How a list item gathers other items; None is a single item (DliItem.ItemKind value 0).</summary>
    public enum MergerKind
    {
        None = 0
    }
}
