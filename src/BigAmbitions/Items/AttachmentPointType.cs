using System;

namespace BigAmbitions.Items
{
    /// <summary>
    /// What can be stacked on an attachment point; an item's stackType must share a flag with it.
    /// </summary>
    [Flags]
    public enum AttachmentPointType
    {
        None = 0,
        Machine = 1 << 0,
        Shelf = 1 << 1
    }
}
