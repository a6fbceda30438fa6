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
