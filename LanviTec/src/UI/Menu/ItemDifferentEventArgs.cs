/*
 * Carries an item, its index and a direction for a change event. The constructor is internal, so
 * only this assembly creates instances.
 */
using System;

namespace LanviTec.UI.Menu
{
    public class ItemDifferentEventArgs<T>
    {
        internal ItemDifferentEventArgs(T obj, int index, Direction direction)
        {
            Object = obj;
            Index = index;
            Direction = direction;
        }

        public T Object { get; set; }

        public int Index { get; }

        public Direction Direction { get; }
    }
}
