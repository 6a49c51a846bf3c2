using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
    /// <summary>The download list: one row a DliItem.</summary>
    public partial class Dl2View : UserControl
    {
        public class DliItemCollection : List<DliItem>
        {
            public void Remove(DliItem item, bool refresh)
            {
                Remove(item);
            }
        }

        public readonly DliItemCollection Items = new DliItemCollection();
    }
}
