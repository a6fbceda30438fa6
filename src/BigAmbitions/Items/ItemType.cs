/*
 * Item kind flags that combine bit by bit; None means no flag is set.
 */
using System;

namespace BigAmbitions.Items
{
    [Flags]
    public enum ItemType
    {
        None = 0,
        Machine = 1 << 0,
        OnlyParentCollidable = 1 << 1,
        Embedded = 1 << 2,
        Box = 1 << 3
    }
}
