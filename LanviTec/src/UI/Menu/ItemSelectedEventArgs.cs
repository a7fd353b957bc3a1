/*
 * Wraps the row that raised ItemSelected; ItemNodeBase.Draw builds it.
 */
namespace LanviTec.UI.Menu
{
    public class ItemSelectedEventArgs
    {
        private ItemNodeBase Item;

        internal ItemSelectedEventArgs(ItemNodeBase item)
        {
            Item = item;
        }
    }
}
