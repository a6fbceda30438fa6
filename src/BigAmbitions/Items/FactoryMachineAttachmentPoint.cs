using UnityEngine;

namespace BigAmbitions.Items
{
    /// <summary>
    /// An attachment point of a factory machine; an item placed on it lines up its own alignment
    /// transform with AlignmentTransform.
    /// </summary>
    public class FactoryMachineAttachmentPoint : AttachmentPoint
    {
        public Transform AlignmentTransform;
    }
}
