using System.Collections.Generic;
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
        /// <summary>
        /// The channels the player can paint, and the colours the item has in them unpainted.
        /// </summary>
        public CustomColorChannel supportedColorChannels;
        public List<CustomColor> originalColors = new List<CustomColor>();
        /// <summary>
        /// What the item costs to buy, and what it brings back when sold.
        /// </summary>
        public float price;
        /// <summary>
        /// How many units of cargo the item holds; 0 for an item that holds none.
        /// </summary>
        public int cargoCapacity;
        public bool isProducer;
        public bool isSecurityCamera;
        /// <summary>
        /// Where the item's queue stands unless the player moved it, from the item; empty for an
        /// item without a queue.
        /// </summary>
        public List<Vector3> queueAnchors = new List<Vector3>();
    }
}
