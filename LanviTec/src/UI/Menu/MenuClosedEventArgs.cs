/*
 * Records the closed menu and its selection index at the moment of closing.
 */
namespace LanviTec.UI.Menu
{
    public class MenuClosedEventArgs
    {
        private NodeMenu Menu;
        private int CurrentSelection;

        public MenuClosedEventArgs(NodeMenu menu, int currentSelection)
        {
            Menu = menu;
            CurrentSelection = currentSelection;
        }
    }
}
