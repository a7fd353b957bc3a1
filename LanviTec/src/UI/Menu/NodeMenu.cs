using LanviTec.UI.Elements;

using GTA;
using GTA.UI;
using GTA.Native;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace LanviTec.UI.Menu
{
    /// <summary>
    /// Menu with banner, header, optional window and a scrolling list showing up to 7 rows at 37.5
    /// units each; call Draw every frame while Visible.
    /// </summary>
    public class NodeMenu
    {

        public MenuClosedEventHandler MenuClosed;
        public void generateItems()
        {
            // Pads the menu up to 20 entries with placeholder items; does nothing once 20 or more
            // exist.
            for (int i = Items.Count; i < 20; i++)
            {
                AddItem(new NormalNodeItem($"Test Item {i}", ""));
            }
        }
        public Banner Banner { get; set; }
        public Header Header { get; set; }

        public TextureWindow Window { get; set; }

        public List<ItemNodeBase> Items { get; set; }

        // Used to determine if we've drifted away from the origin safezone
        private PointF LastSafezoneBounds { get; set; }

        /// <summary>
        /// Index into Items of the selected entry.
        /// </summary>
        public int SelectorIndex { get; set; }

        /// <summary>
        /// Row of the highlight within the visible 7-row window, 0..6; SelectorIndex - SelectorNav
        /// is the first visible item.
        /// </summary>
        public int SelectorNav { get; set; }

        public bool Visible { get; set; } = false;

        public bool CanCloseMenu { get; set; } = true;

        public ItemNodeBase SelectedItem => Items[SelectorIndex];

        /// <summary>
        /// Height of the list background: 37.5 per item up to 7 items, e.g. 3 items give 112.5 and
        /// 10 give 262.5.
        /// </summary>
        private float BGDHeight { get; set; }

        #region Constructors

        /// <summary>
        /// Implements a new menu.
        /// </summary>
        /// <param name="titleText">The title text to use on the banner.</param>
        /// <param name="headerText">The header text.</param>
        public NodeMenu(string titleText, string headerText)
        {
            Items = new();
            Banner = new()
            {
                Text = titleText
            };
            Header = new(headerText);
        }

        /// <summary>
        /// Implements a new menu.
        /// </summary>
        /// <param name="titleText">The title text to use on the banner.</param>
        /// <param name="headerText">The header text.</param>
        /// <param name="txd">The Texture dictionary used for the banner.</param>
        /// <param name="txn">The Texture name used for the banner.</param>
        public NodeMenu(string titleText, string headerText, string txd, string txn)
        {
            Items = new();
            Banner = new()
            {
                Text = titleText, TextureDict = txd, TextureName = txn
            };
            Header = new(headerText);
        }

        #endregion

        private void Controls(float offset)
        {
            DisablePhoneControls();

            // Cancel while closing is disallowed only plays the error sound and keeps the menu
            // open.
            if (!CanCloseMenu && Game.IsControlJustPressed(Control.FrontendCancel))
            {
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET");
            }
            else if (CanCloseMenu && Game.IsControlJustPressed(Control.FrontendCancel))
            {
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CANCEL", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                Visible = false;

                // Raised after Visible is cleared, carrying the index selected at close.
                MenuClosed?.Invoke(this, new(this, SelectorIndex));
            }
            else
            {
                if (Game.IsControlJustPressed(Control.FrontendAccept) || Game.IsControlJustPressed(Control.Attack))
                {
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "SELECT", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                }

                // Moves only within bounds, so the selection stops at the last item instead of
                // wrapping.
                if (Game.IsControlJustPressed(Control.FrontendDown) && SelectorIndex < Items.Count - 1 || Game.IsControlJustPressed(Control.CursorScrollDown) && SelectorIndex < Items.Count - 1)
                {
                    SetInputEvent(Direction.Down);
                }
                else if (Game.IsControlJustPressed(Control.FrontendUp) && SelectorIndex > 0 || Game.IsControlJustPressed(Control.CursorScrollUp) && SelectorIndex > 0)
                {
                    SetInputEvent(Direction.Up);
                }

                // The cursor is only shown for mouse-and-keyboard input.
                if (Game.LastInputMethod != InputMethod.MouseAndKeyboard) return;

                Function.Call(Hash.SET_MOUSE_CURSOR_THIS_FRAME);
            }
        }

        public float ExtraDescriptionHeight { get; private set; }


        /// <summary>
        /// Splits the strongs into different lines if the interval has been met.
        /// </summary>
        /// <param name="input">The input to operate on.</param>
        /// <param name="interval">The number of words allowed in one line.</param>
        /// <returns>The new string</returns>
        public string StringSplitter(string input, int interval)
        {
            // Reset on every call; Draw calls this each frame, so the value always matches the
            // last wrapped description.
            ExtraDescriptionHeight = 0;

            string[] words = input.Split(' ');
            StringBuilder sb = new(input);

            int length = 0;
            int counter = 0;

            for (int i = 0; i < words.Length; i++)
            {
                counter++;
                // Tracks the character position just after the current word's trailing space in
                // the original string.
                length += words[i].Length + 1;
                if (counter == interval)
                {
                    // No break is inserted after the last words, so a description of exactly
                    // interval words gets no trailing newline.
                    if (length < sb.Length)
                    {
                        sb.Insert(length, "\n");
                        // Each added line adds 25 to the description box height, e.g. 14 words at
                        // 6 per line give two breaks and 50 extra.
                        ExtraDescriptionHeight += 25f;
                    }

                    counter = 0;
                    // Accounts for the newline just inserted, so later positions stay aligned with
                    // the growing builder.
                    length++;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Must be called every frame; also handles input, so a menu that is not drawn does not
        /// respond.
        /// </summary>
        public void Draw()
        {
            // If the menu isn't visible, then why should we perform any further operations.
            if (!Visible) return;

            // Stops the pause menu opening while this menu is shown.
            Game.DisableControlThisFrame(Control.FrontendPause);
            Game.DisableControlThisFrame(Control.FrontendPauseAlternate);

            // Read before any early exit below; null while the menu has no items.
            ItemNodeBase item = Items.Count > 0 ? SelectedItem : null;

            PointF sz = SafezoneTools.SafezoneBounds;

            float bannerHeight = 0;
            float descriptionHeight = 0;

            // Render the banner texture if they want it.
            if (Banner != null)
            {
                Banner.Draw();

                // Set the banner height
                bannerHeight = Banner.Height + Header.Height;

                // Pushes the header below the banner image.
                Header.Offset = 98f;
            }
            else
            {
                // Reads Header here even though the null check comes later, so a null Header
                // throws when Banner is null.
                bannerHeight = Header.Height;
                Header.Offset = 0f;
            }


            // Render the header if they want it.
            if (Header != null)
            {
                Header.SelectorIndex = SelectorIndex;
                Header.ItemCount = Items.Count;
                Header.Draw();
            }

            if (Window != null)
            {
                Window.Draw();
            }


            CoreSprite gradient_bdg = new("commonmenu", "gradient_bgd", new(sz.X - 2, sz.Y + bannerHeight + descriptionHeight), new(435, BGDHeight), 0f, Color.FromArgb(255, 255, 255), 200);
            gradient_bdg.Draw();

            if (Items?.Count > 0)
            {
                CoreSprite gradient_nav = new("commonmenu", "gradient_nav", new(sz.X - 2, (sz.Y + (SelectorNav * 37.5f) + bannerHeight + descriptionHeight)), new(435, 37.5f), 0f, Color.FromArgb(255, 255, 255), 255);
                gradient_nav.Draw();

                for (int i = 0; i < Items.Count; i++)
                {
                    ItemNodeBase s = Items[i];

                    // Highlight the hovered item
                    if (SafezoneTools.IsCursorInArea(new(s.PositionX, s.PositionY), new(435, 37.5f)))
                    {
                        if (!Items[i].IsSelected)
                        {
                            CoreSprite gradient_nav_mouse = new("commonmenu", "gradient_nav", new(sz.X - 2, (sz.Y + ((i - SelectorIndex + SelectorNav) * 37.5f) + bannerHeight + descriptionHeight)), new(435, 37.5f), 0f, Color.FromArgb(255, 255, 255), 100);
                            gradient_nav_mouse.Draw();

                            // If we click the hovered item, then select it.
                            if (Game.IsControlJustPressed(Control.Attack))
                            {
                                // Clears the highlight on every item before marking the clicked
                                // one, keeping exactly one selected.
                                foreach (ItemNodeBase k in Items)
                                {
                                    k.IsSelected = false;
                                    k.Color = Color.White;
                                }
                                // The visible row moves by as many rows as the selection does.
                                SelectorNav += i - SelectorIndex;
                                SelectorIndex = i;

                                Items[i].IsSelected = false;
                                Items[i].Color = Color.White;

                                Items[i].IsSelected = true;
                                Items[i].Color = Color.Black;
                            }
                        }
                    }


                    // The selected item is skipped in order and drawn once after all the others, so
                    // it ends up over overlapping rows.
                    if (s == item) continue;
                    s?.Draw();
                }
                item?.Draw();

                // Code for the hover tooltip        
                if (!string.IsNullOrEmpty(Items[SelectorIndex].Description))
                {
                    CoreRect desHighlight = new(new(sz.X - 2, sz.Y + bannerHeight + BGDHeight + 5), new(435, 4), Color.Black, 255);
                    desHighlight.Draw();

                    CoreSprite descriptionBG = new("commonmenu", "gradient_bgd", new(sz.X - 2, sz.Y + bannerHeight + BGDHeight + 5), new(435, 40 + ExtraDescriptionHeight), 0f, Color.FromArgb(255, 255, 255), 200);
                    descriptionBG.Draw();

                    // Wraps the description at 6 words per line; this also sets
                    // ExtraDescriptionHeight, which the background above sized from last frame's
                    // value.
                    CoreText descriptionText = new(StringSplitter(Items[SelectorIndex].Description, 6), new(sz.X + 9, sz.Y + 6 + bannerHeight + BGDHeight + 5), Alignment.Left, 0.35f, Color.White, GTA.UI.Font.ChaletLondon, 255);
                    descriptionText.Draw(90);
                }
            }


            // If the items count is greater than 7, then display the arrows in the background.
            if (Items.Count > 7)
            {
                // Black bloack for the scroll icon to sit on.
                CoreSprite arrowBlackNdg = new("commonmenu", "gradient_bgd", new(sz.X - 2, sz.Y + bannerHeight + BGDHeight + 2), new(435, 37.5f), 0f, Color.FromArgb(255, 255, 255), 255);
                arrowBlackNdg.Draw();

                // Up down scroll arrows.
                CoreSprite arrowUpAndDown = new("commonmenu", "shop_arrows_upanddown", new(sz.X + 190, sz.Y + bannerHeight + BGDHeight + 2), new(40, 40), 0f, Color.FromArgb(255, 255, 255), 255);
                arrowUpAndDown.Draw();
            }
            Controls(bannerHeight);
        }

        #region These should be public to allow other developers to use them to manually handle them in their own way.
        public void DisablePhoneControls()
        {
            Function.Call(Hash.ENABLE_MOUSE_BUTTONS_WHEN_NAV_DISABLED_THIS_FRAME, true);

            Game.DisableControlThisFrame(Control.Phone);
            Game.DisableControlThisFrame(Control.PhoneUp);
            Game.DisableControlThisFrame(Control.PhoneDown);
            Game.DisableControlThisFrame(Control.PhoneLeft);
            Game.DisableControlThisFrame(Control.PhoneRight);

        }

        public int SetInputEvent(Direction direction)
        {
            switch (direction)
            {
                case Direction.Down:
                    // From the last visible row, the top visible item is hidden, the next one
                    // revealed and all rows shift up one row height.
                    if (Items.Count > 7 && SelectorNav == 6)
                    {
                        Items[SelectorIndex - 6].IsVisible = false;
                        Items[SelectorIndex + 1].IsVisible = true;
                        foreach (ItemNodeBase i in Items)
                        {
                            i.PositionY -= 37.5f;
                        }
                    }
                    if (SelectorNav < 6)
                    {
                        SelectorNav++;
                    }
                    // No bounds check here; callers must ensure SelectorIndex < Items.Count - 1.
                    SelectorIndex++;
                    Items[SelectorIndex - 1].IsSelected = false;
                    Items[SelectorIndex - 1].Color = Color.White;
                    Items[SelectorIndex].IsSelected = true;
                    Items[SelectorIndex].Color = Color.Black;
                    return (int)Direction.Down;
                case Direction.Up:
                    if (SelectorNav > 0)
                    {
                        SelectorNav--;
                    }
                    else if (SelectorNav == 0)
                    {
                        // Assumes 7 rows are shown below the top, i.e. more than 7 items; with
                        // fewer this index can be out of range.
                        Items[SelectorIndex + 6].IsVisible = false;
                        Items[SelectorIndex - 1].IsVisible = true;
                        foreach (ItemNodeBase i in Items)
                        {
                            i.PositionY += 37.5f;
                        }
                    }
                    // No bounds check here; callers must ensure SelectorIndex > 0.
                    SelectorIndex--;
                    Items[SelectorIndex + 1].IsSelected = false;
                    Items[SelectorIndex + 1].Color = Color.White;
                    Items[SelectorIndex].IsSelected = true;
                    Items[SelectorIndex].Color = Color.Black;
                    return (int)Direction.Up;
                default:
                    return 0;
            }
        }
        #endregion

        /// <summary>
        /// Adds an item to the menu.
        /// </summary>
        /// <param name="item">The NodeMenu item.</param>
        public void AddItem(ItemNodeBase item)
        {
            if (Items.Contains(item)) return;
            if (Items.Count == 0)
            {
                // The first item added starts selected, matching SelectorIndex 0.
                item.IsSelected = true;
                item.Color = Color.Black;
            }
            // Only the first 7 items start visible; the rest are revealed by scrolling.
            if (Items.Count > 6)
            {
                item.IsVisible = false;
            }
            Items?.Add(item);
            item.PositionX = SafezoneTools.SafezoneBounds.X + 9;
            // Position uses the count after adding, so the first item sits one row below
            // Banner.Height + 3; Banner must be non-null here.
            item.PositionY = SafezoneTools.SafezoneBounds.Y + Banner.Height + 3 + (Items.Count * 37.5f);


            LastSafezoneBounds = SafezoneTools.SafezoneBounds;

            // Background grows only for the first 7 items, capping it at 7 rows.
            if (Items.Count > 7) return;
            BGDHeight += 37.5f;
        }

        /// <summary>
        /// Removes an item from the menu.
        /// </summary>
        /// <param name="item">The NodeMenu item.</param>
        public void RemoveItem(ItemNodeBase item)
        {
            if (!Items.Contains(item)) return;
            item.Dispose();
            Items.Remove(item);

            // A selection left past the end moves to the new last item; otherwise the selection
            // and row positions are not adjusted.
            if (SelectorIndex >= Items.Count && SelectorIndex > 0)
            {
                SelectorIndex--;
                if (SelectorNav > 0) SelectorNav--;
                Items[SelectorIndex].IsSelected = true;
                Items[SelectorIndex].Color = Color.Black;
            }

            // Shrinks the background only once at most 7 items remain.
            if (Items.Count > 7) return;
            BGDHeight -= 37.5f;
        }

        /// <summary>
        /// Clears all items that have been added into the menu. Also resets BGD height and the
        /// selection to 0.
        /// </summary>
        public void ClearAllItems()
        {
            if (Items.Count > 0)
            {
                foreach (ItemNodeBase i in Items)
                {
                    i?.Dispose();
                }
                Items.Clear();
            }
            BGDHeight = 0;
            SelectorIndex = 0;
            SelectorNav = 0;
        }

        /// <summary>
        /// Deprecated alias for CleanUp().
        /// </summary>
        [Obsolete("This method is deprecated. Use CleanUp() method instead.")]
        public void ClearMenu() => CleanUp();

        /// <summary>
        /// Cleans up the class and suppresses the finalizer.
        /// </summary>
        public void CleanUp()
        {
            Banner?.Dispose();
            Banner = null;
            Header?.Dispose();
            Header = null;
            Window?.Dispose();
            Window = null;
            ClearAllItems();
            SelectorIndex = 0;
            BGDHeight = 0;
            Visible = false;
            CanCloseMenu = true;
            // The menu is unusable afterwards because Banner and Header are null.
            GC.SuppressFinalize(this);
        }
    }
}
