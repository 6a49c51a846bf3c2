namespace AlnoZa.Utils
{
    public partial class DliItemInfo
    {
        /// <summary>The order the playlist's videos were last sorted in, by the playlist dialog.</summary>
        public MediaFormatHelper.SortType LastSortType;

        /// <summary>True when the history shows a date line above this item: it is the first one downloaded on its day.</summary>
        public bool DownloadDateShouldBePainted;
    }
}
