/*
 * Checks NodeMenu end to end: building it with items, drawing it frame by frame through Draw, and
 * driving it with frontend controls delivered by Lib.Press(menu.Draw, ...). The assertions read
 * back drawn text, played sounds, the selector fields and the events the items raise. The tests
 * cover the "n / total" counter, navigation that stops at the ends while the visible rows scroll,
 * a selection that stays valid when items are removed, and input on list, checkbox, slider and
 * shop items.
 */
using System.Collections.Generic;
using GTA;
using LanviTec.UI.Menu;
using Xunit;

namespace LosSantosHeists.Tests.Library
{
    public class MenuTests
    {
        [Fact]
        public void MenuOpensMovesSelectsAndCloses()
        {
            Lib.Fresh();
            var menu = new NodeMenu("Heist Menu", "OPTIONS");
            var items = new[] { new NormalNodeItem("Alpha", "First"), new NormalNodeItem("Beta", ""), new NormalNodeItem("Gamma", "") };
            var selected = new List<object>();
            int closed = 0;
            foreach (var item in items)
            {
                menu.AddItem(item);
                // The handler records the sender, which the later check expects to be the item
                // object itself.
                item.ItemSelected += (s, e) => selected.Add(s);
            }
            menu.MenuClosed += (s, e) => closed++;
            menu.Visible = true;

            // Two frames draw the title, the subtitle, the counter "1 / 3", every row including
            // Gamma, and the first item's description "First".
            Lib.Frames(2, menu.Draw);
            Assert.True(Lib.Printed("text: Heist Menu"));
            Assert.True(Lib.Printed("text: OPTIONS"));
            Assert.True(Lib.Printed("text: 1 / 3"));
            Assert.True(Lib.Printed("text: Gamma"));
            Assert.True(Lib.Printed("text: First"));

            // One down selects Beta, and the counter follows as "2 / 3".
            Lib.Press(menu.Draw, "FrontendDown");
            Assert.True(Lib.Printed("text: 2 / 3"));
            Assert.Same(items[1], menu.SelectedItem);

            // Accept raises ItemSelected only on the selected item and plays the SELECT sound.
            Lib.Press(menu.Draw, "FrontendAccept");
            Assert.Equal(new object[] { items[1] }, selected);
            Assert.True(Lib.Printed("sound: SELECT HUD_FRONTEND_DEFAULT_SOUNDSET"));

            // Cancel hides the menu, raises MenuClosed exactly once and plays the CANCEL sound.
            Lib.Press(menu.Draw, "FrontendCancel");
            Assert.False(menu.Visible);
            Assert.Equal(1, closed);
            Assert.True(Lib.Printed("sound: CANCEL HUD_FRONTEND_DEFAULT_SOUNDSET"));
        }

        [Fact]
        public void NavigationStopsAtTheEndsInsteadOfWrapping()
        {
            Lib.Fresh();
            var menu = new NodeMenu("Menu", "LIST");
            for (int i = 0; i < 9; i++) menu.AddItem(new NormalNodeItem("Item " + i, ""));
            menu.Visible = true;
            Lib.Frames(1, menu.Draw);

            // Up on the first item stays at 0 instead of wrapping to the last.
            Lib.Press(menu.Draw, "FrontendUp");
            Assert.Equal(0, menu.SelectorIndex);

            // Ten downs on nine items stop at index 8, and the extra presses change nothing.
            for (int i = 0; i < 10; i++) Lib.Press(menu.Draw, "FrontendDown");
            Assert.Equal(8, menu.SelectorIndex);
            // With the selector at the end, row 1 has scrolled out of view while row 8 is shown.
            Assert.Equal(6, menu.SelectorNav);
            Assert.True(Lib.Printed("text: 9 / 9"));
            Assert.False(menu.Items[1].IsVisible);
            Assert.True(menu.Items[8].IsVisible);

            // up one row and down again: the rows stay where they were
            float lastRow = menu.Items[8].PositionY;
            // Moving up one row and back down must not scroll the rows, so row 8 keeps the same Y.
            Lib.Press(menu.Draw, "FrontendUp", "FrontendDown");
            Assert.Equal(8, menu.SelectorIndex);
            Assert.Equal(lastRow, menu.Items[8].PositionY);
        }

        [Fact]
        public void EmptiedAndShrunkenMenusKeepTheSelectionOnAnItem()
        {
            Lib.Fresh();
            var menu = new NodeMenu("Menu", "LIST") { Visible = true };
            // An empty visible menu still draws its subtitle.
            Lib.Frames(1, menu.Draw);
            Assert.True(Lib.Printed("text: LIST"));

            var items = new[] { new NormalNodeItem("Alpha", ""), new NormalNodeItem("Beta", ""), new NormalNodeItem("Gamma", "") };
            foreach (var item in items) menu.AddItem(item);
            // Two downs select Gamma; removing Gamma leaves the selection on Beta, now the last of
            // two.
            Lib.Press(menu.Draw, "FrontendDown", "FrontendDown");
            menu.RemoveItem(items[2]);
            Lib.Frames(1, menu.Draw);
            Assert.Same(items[1], menu.SelectedItem);
            Assert.True(Lib.Printed("text: 2 / 2"));

            // After clearing the menu and adding one item, the selection lands on that item and
            // the counter reads "1 / 1".
            menu.ClearAllItems();
            var only = new NormalNodeItem("Only", "");
            menu.AddItem(only);
            Lib.Frames(1, menu.Draw);
            Assert.Same(only, menu.SelectedItem);
            Assert.True(Lib.Printed("text: 1 / 1"));
        }

        [Fact]
        public void ListCheckboxSliderAndShopItemsTakeTheirInput()
        {
            Lib.Fresh();
            // The title texture and the preview window texture are both checked as drawn sprites
            // at the end.
            var menu = new NodeMenu("Shop", "ITEMS", "shopui_title_gunclub", "shopui_title_gunclub") { Window = new TextureWindow("lsh_previews", "preview_0") };
            var list = new ListNodeItem<string>("Theme", "", "Modern", "Moody", "Vibrant");
            var box = new CheckboxNodeItem("Lights", "");
            var slider = new SliderNodeItemSlider("Volume", "");
            var shop = new PurchaseShopNodeItem("Drill", "", 100, false) { PlayerCash = 500, Badge = new Badge(Badge.BadgeTypes.Warning) };
            var changes = new List<string>();
            var prices = new List<int>();
            // Each change is recorded as value, index and direction, for example "Moody 1 Right"
            // after one FrontendRight on the list.
            list.ItemChanged += (s, e) => changes.Add(e.Object + " " + e.Index + " " + e.Direction);
            shop.ItemPurchased += (s, e) => prices.Add(e.Price);
            foreach (ItemNodeBase item in new ItemNodeBase[] { list, box, slider, shop }) menu.AddItem(item);
            menu.Visible = true;
            Lib.Frames(1, menu.Draw);
            Assert.True(Lib.Printed("text: Modern"));
            // The shop item's price prints with the ESDOLLA prefix and the price shown twice.
            Assert.True(Lib.Printed("text: ESDOLLA 100 100"));

            Lib.Press(menu.Draw, "FrontendRight");
            Assert.Equal(new[] { "Moody 1 Right" }, changes);
            Assert.True(Lib.Printed("text: Moody"));

            Lib.Press(menu.Draw, "FrontendDown", "FrontendAccept");
            Assert.True(box.IsChecked);

            // One FrontendRight on the slider leaves CurrentValue at 51.
            Lib.Press(menu.Draw, "FrontendDown", "FrontendRight");
            Assert.Equal(51, slider.CurrentValue);

            // Two accepts on the shop item with 500 cash buy it only once, so ItemPurchased
            // reports 100 a single time.
            Lib.Press(menu.Draw, "FrontendDown", "FrontendAccept", "FrontendAccept");
            Assert.Equal(new[] { 100 }, prices);
            Assert.True(shop.HasBeenPurchased);

            Assert.True(Lib.DrewSprite("shopui_title_gunclub", "shopui_title_gunclub"));
            Assert.True(Lib.DrewSprite("lsh_previews", "preview_0"));
            Assert.True(Lib.DrewSprite("commonmenu", "shop_box_tickb"));
            Assert.True(Lib.DrewSprite("commonmenu", "shop_tick_icon"));
            Assert.True(Lib.DrewSprite("commonmenu", "mp_alerttriangle"));
        }
    }
}
