using System.Collections.Generic;
using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>Asks to edit the tags of the given items.</summary>
    public delegate void TagsClickDelegate(IList<DliItem> items);
}
