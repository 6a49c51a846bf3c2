namespace AlnoZa.Utils
{
    public partial class DliItemInfo
    {
        /// <summary>The item's conversion and tags; made when the item is first converted or tagged.</summary>
        public ConversionItem ConvItem;
    }
}
