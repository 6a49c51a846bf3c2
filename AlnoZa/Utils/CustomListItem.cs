using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>One line of text of a CustomListItem.</summary>
    public class CustomListItemRow
    {
        public CustomListItemRow(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    /// <summary>A list entry made of rows (row 0 is its caption) and the object it stands for.</summary>
    public class CustomListItem<TRow>
    {
        private readonly List<TRow> rows = new List<TRow>();

        public CustomListItem(object obj, IEnumerable<TRow> rows)
        {
            Object = obj;
            this.rows.AddRange(rows);
        }

        public object Object { get; set; }

        public TRow this[int index]
        {
            get { return rows[index]; }
        }
    }
}
