namespace AlnoZa.Utils
{
    /// <summary>Helpers of the program's download list.</summary>
    public static partial class AppHelper
    {
        /// <summary>
        /// The overall percentage of a playlist item: each checked sub-item counts an equal share.
        /// A completed sub-item counts 100; with conversion, downloading fills the first half of a
        /// share and converting the second; without it, the sub-item's own progress counts.
        /// </summary>
        public static float conversionFunction(DliItem item, bool withConversion)
        {
            DliItemInfo info = item.UserData as DliItemInfo;
            if (info == null || info.CheckedSubItems == null || info.CheckedSubItems.Count == 0)
            {
                return 0f;
            }
            float share = 1f / info.CheckedSubItems.Count;
            float total = 0f;
            foreach (DliItem child in info.CheckedSubItems)
            {
                float part;
                if (child.State == DliItem.ItemState.Completed)
                    part = 100f;
                else if (withConversion)
                    part = 50f * ((child.State == DliItem.ItemState.Converting ? 1 : 0) + child.Progress / 100f);
                else
                    part = child.Progress;
                total += part * share;
            }
            return total;
        }
    }
}
