using System;
using System.Collections.Generic;
using UnityEngine;

namespace BigAmbitions.Items
{
    /// <summary>
    /// The saved state of one placed item.
    /// </summary>
    [Serializable]
    public class ItemInstance
    {
        public string id;
        public string itemName;
        public Vector3 position;
        public float yRotation;
        public List<AttachableChild> stackedItems = new List<AttachableChild>();
        public List<CustomColor> customColors = new List<CustomColor>();
        public List<CargoInstance> cargo = new List<CargoInstance>();
        public bool forSale;
        /// <summary>
        /// What a producer makes, the text it shows in the world, and a factory machine's recipe
        /// and workstation type.
        /// </summary>
        public string stockItemName;
        public string worldText;
        public string recipeId;
        public string workstationType;
        /// <summary>
        /// The queue's anchors in the world as the player placed them; empty while the item's own
        /// queue stands.
        /// </summary>
        public List<Vector3> queueAnchors = new List<Vector3>();

        [NonSerialized] public Item ItemCached;
    }

    /// <summary>
    /// An item stacked on one of its parent's attachment points.
    /// </summary>
    [Serializable]
    public class AttachableChild
    {
        public int attachmentIndex;
        public string childId;
        public string childItemName;
    }
}
