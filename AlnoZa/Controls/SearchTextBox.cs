using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>The one-line box the user types a search into; its owner filters on TextChanged.</summary>
    public class SearchTextBox : TextBox
    {
    }
}
