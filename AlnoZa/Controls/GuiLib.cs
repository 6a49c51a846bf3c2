using System.Collections.Generic;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
    public static class GuiLib
    {
        /// <summary>
        /// One list entry per preset, in the same order: the preset's name as caption (row 0),
        /// its description as second row, and the preset itself as the entry's object.
        /// </summary>
        public static IList<CustomListItem<CustomListItemRow>> CreateCustomItemsList(IList<Preset> presets)
        {
            IList<CustomListItem<CustomListItemRow>> items = new List<CustomListItem<CustomListItemRow>>();
            foreach (Preset preset in presets)
            {
                items.Add(new CustomListItem<CustomListItemRow>(preset, new CustomListItemRow[]
                {
                    new CustomListItemRow(preset.Name),
                    new CustomListItemRow(preset.Description)
                }));
            }
            return items;
        }
    }
}
