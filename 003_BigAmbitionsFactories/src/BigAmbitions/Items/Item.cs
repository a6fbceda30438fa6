using UnityEngine;

namespace BigAmbitions.Items
{
    /// <summary>
    /// The data of one kind of item, loaded under the Items label; its name is the item's name.
    /// </summary>
    public class Item : ScriptableObject
    {
        public ItemType type;
        public bool wallMounted;
        public AttachmentPointType stackType;
        public bool snapToCeiling;
        /// <summary>
        /// The placement grid step on x and z.
        /// </summary>
        public float gridSize = 0.5f;
        public float degreesPerRotation = 90f;
    }
}
