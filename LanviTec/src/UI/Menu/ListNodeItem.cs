using LanviTec.UI.Elements;

using GTA;
using GTA.UI;
using GTA.Native;

using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;

namespace LanviTec.UI.Menu
{
    /// <summary>
    /// Option entry that shows the selected value of Items on the right of its row and cycles
    /// through Items with left and right input while selected.
    /// </summary>
    public class ListNodeItem<T> : ItemNodeBase
    {
        /// <summary>
        /// Items starts as a copy of args, so an entry built with no args has an empty list and
        /// SelectedItem will throw until an item is added.
        /// </summary>
        public ListNodeItem(string title, string description, params T[] args) : base(title, description)
        {
            Items = new();
            Items.AddRange(args);
        }

        /// <summary>
        /// Not clamped on set; it must stay within 0..Items.Count-1 or SelectedItem and the change
        /// event throw.
        /// </summary>
        public int CurrentSelection { get; set; }

        public List<T> Items { get; set; }

        public T SelectedItem
        {
            get => Items[CurrentSelection];
            set => Items[CurrentSelection] = value;
        }

        public event ItemDifferentEventHandler<T> ItemChanged;

        /// <summary>
        /// Clears every item from the items list.
        /// </summary>
        public void ClearAllItems()
        {
            if (Items?.Count > 0)
            {
                Items.Clear();
            }
        }

        /// <summary>
        /// Adds an item to the items list.
        /// </summary>
        /// <param name="item">Single list item.</param>
        public void AddItem(T item)
        {
            // Duplicates are ignored, so the list holds each value at most once (by Equals).
            if (!Items.Contains(item))
            {
                Items?.Add(item);
            }
        }

        /// <summary>
        /// Removes an item from the items list.
        /// </summary>
        /// <param name="item">Single list item.</param>
        public void RemoveItem(T item)
        {
            // Removing does not adjust CurrentSelection, so removing the last item while it is
            // selected leaves the index out of range.
            if (Items.Contains(item))
            {
                Items?.Remove(item);
            }
        }

        public override void Draw()
        {
            base.Draw();

            // Is this ListTooltip even visile? Nah! Piss off out my draw method then muppet.
            if (!IsVisible) return;

            PointF sz = SafezoneTools.SafezoneBounds;

            float offset = 0f;
            if (!IsSelected)
            {
                // Shifts the value text 19 units right when the arrows are hidden, filling the
                // space the right arrow takes when selected.
                offset = 19f;
            }

            // Drawn before the arrows because the left arrow's position depends on this text's
            // measured Width.
            CoreText listTooltipSelectedTitle = new(SelectedItem.ToString(), new PointF((int)sz.X + 400f + offset, PositionY - Offset), Alignment.Right, 0.35f, Color, GTA.UI.Font.ChaletLondon, 255);
            listTooltipSelectedTitle.Draw(90);

            if (IsSelected)
            {
                CoreSprite arrowRight = new("commonmenu", "arrowright", new PointF((int)sz.X + 400, PositionY + 5f - Offset), new(20, 20), 0f, Color.Black, 255);
                arrowRight.Draw();

                CoreSprite arrowLeft = new("commonmenu", "arrowleft", new PointF((int)sz.X + 380f - listTooltipSelectedTitle.Width, PositionY + 5f - Offset), new(20, 20), 0f, Color.Black, 255);
                arrowLeft.Draw();

                // Keyboard/controller right, or a click on the right arrow with mouse input; both
                // are ignored at the last item, so the selection never wraps.
                if (Game.IsControlJustPressed(Control.FrontendRight) && CurrentSelection < Items.Count - 1 || Game.LastInputMethod == InputMethod.MouseAndKeyboard && arrowRight.IsCursorAbove() && Game.IsControlJustPressed(Control.Attack) && CurrentSelection < Items.Count - 1)
                {
                    GoRight();
                }

                // Mirror of the right-hand check; ignored at the first item.
                if (Game.IsControlJustPressed(Control.FrontendLeft) && CurrentSelection > 0 || Game.LastInputMethod == InputMethod.MouseAndKeyboard && arrowLeft.IsCursorAbove() && Game.IsControlJustPressed(Control.Attack) && CurrentSelection > 0)
                {
                    GoLeft();
                }
            }
        }

        /// <summary>
        /// Moves the selection one option to the right.
        /// Do not use if you are handling the nav manually.
        /// </summary>
        public void GoRight()
        {            
            // Does no bounds check itself; callers must ensure CurrentSelection < Items.Count - 1
            // or the event's Items[index] throws.
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_LEFT_RIGHT", "HUD_FRONTEND_DEFAULT_SOUNDSET");
            CurrentSelection++;
            BeginItemDifferentEvent(CurrentSelection, Direction.Right);
        }

        /// <summary>
        /// Moves the selection one option to the left.
        /// Do not use if you are handling the nav manually.
        /// </summary>
        public void GoLeft()
        {
            // Does no bounds check itself; callers must ensure CurrentSelection > 0.
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_LEFT_RIGHT", "HUD_FRONTEND_DEFAULT_SOUNDSET");
            CurrentSelection--;
            BeginItemDifferentEvent(CurrentSelection, Direction.Left);
        }

        // Use the event to do things when you click left or right. if you really need to
        private void BeginItemDifferentEvent(int index, Direction direction)
        {
            // Raised after the index changes, so handlers see the new item and its index.
            ItemChanged?.Invoke(
                this,
                new(
                    Items[index], index, direction)
                );
        }
    }
}
