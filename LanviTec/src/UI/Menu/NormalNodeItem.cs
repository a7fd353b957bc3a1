/*
 * A plain menu item whose title, description and drawing all come unchanged from ItemNodeBase.
 */
using LanviTec.UI.Elements;

using GTA;
using GTA.UI;


namespace LanviTec.UI.Menu
{
    public class NormalNodeItem : ItemNodeBase
    {
        public NormalNodeItem(string title, string description) : base(title, description)
        {

        }

        public override void Draw()
        {
            base.Draw();
        }
    }
}
