using System.Collections.Generic;
using System.Linq;
using BigAmbitions.PlacementSystem;
using Extensions;
using UnityEngine;

namespace BigAmbitions.Items
{
    /// <summary>
    /// An item in the world. Items stacked on it hang under its attachment points, so everything it
    /// answers is read from its own part of the hierarchy, without the stacked items' parts.
    /// </summary>
    public class ItemController : MonoBehaviour, IPlaceableItem
    {
        public string itemName;
        public GameObject[] directionIndicators = new GameObject[0];
        public Transform alignmentTransform;

        private ItemInstance itemInstance;

        /// <summary>
        /// The colour the outline renderer draws around the item; null when it has no outline.
        /// </summary>
        public Color32? OutlineColor { get; private set; }

        private void Awake()
        {
            itemInstance = new ItemInstance
            {
                id = UuidHelper.GenerateBase64Uuid(),
                itemName = itemName,
                ItemCached = ItemsGetter.GetByName(itemName),
                position = transform.position,
                yRotation = transform.eulerAngles.y
            };
        }

        /// <summary>
        /// Whether the component belongs to this item rather than to an item stacked on it.
        /// </summary>
        private bool Owns(Component component)
        {
            return component.GetComponentInParent<ItemController>(true) == this;
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public ItemInstance GetItemInstance()
        {
            return itemInstance;
        }

        public Collider[] GetColliders()
        {
            return GetComponentsInChildren<Collider>().Where(x => Owns(x) && !x.GetComponent<AttachmentPoint>()).ToArray();
        }

        public GroundIndicator[] GetGroundIndicators()
        {
            return GetComponentsInChildren<GroundIndicator>().Where(Owns).ToArray();
        }

        public GameObject[] GetDirectionIndicators()
        {
            return directionIndicators;
        }

        public AttachmentPoint GetParentAttachmentPoint()
        {
            return transform.parent ? transform.parent.GetComponent<AttachmentPoint>() : null;
        }

        public IPlaceableItem GetParentPlaceableItem()
        {
            AttachmentPoint attachmentPoint = GetParentAttachmentPoint();
            return attachmentPoint ? attachmentPoint.transform.parent.GetComponent<IPlaceableItem>() : null;
        }

        public IPlaceableItem[] GetChildPlaceableItems()
        {
            return GetAvailableAttachmentPoints()
                .SelectMany(x => x.transform.Cast<Transform>())
                .Select(x => x.GetComponent<IPlaceableItem>())
                .Where(x => x != null)
                .ToArray();
        }

        public IEnumerable<AttachmentPoint> GetAvailableAttachmentPoints(AttachmentPointType type = ~default(AttachmentPointType))
        {
            return GetComponentsInChildren<AttachmentPoint>().Where(x => Owns(x) && (x.AttachmentPointType & type) != AttachmentPointType.None);
        }

        /// <summary>
        /// Hidden points keep their GameObject active, so the items stacked on them stay in place;
        /// only the point's own colliders and renderers are switched.
        /// </summary>
        public void ToggleAttachmentPoints(AttachmentPointType typeToToggle, bool show)
        {
            foreach (AttachmentPoint attachmentPoint in GetAvailableAttachmentPoints(typeToToggle))
            {
                foreach (Collider pointCollider in attachmentPoint.GetComponents<Collider>())
                {
                    pointCollider.enabled = show;
                }
                foreach (Renderer pointRenderer in attachmentPoint.GetComponents<Renderer>())
                {
                    pointRenderer.enabled = show;
                }
            }
        }

        public void Outline(Color32 outlineColor)
        {
            OutlineColor = outlineColor;
        }

        public void RemoveOutline()
        {
            OutlineColor = null;
        }

        public void TogglePhysics(bool physicsEnabled)
        {
            foreach (Collider itemCollider in GetColliders())
            {
                itemCollider.enabled = physicsEnabled;
            }
        }

        public void SetToParentPlaceableItem(IPlaceableItem parentPlaceableItem, AttachmentPoint attachmentPoint)
        {
            transform.SetParent(attachmentPoint.transform, true);
        }

        public void RemoveFromParentPlaceableItem(bool updateWarningIcon = true)
        {
            transform.SetParent(null, true);
        }

        public void OnItemPositionUpdated()
        {
        }

        public void OnItemRotationUpdated()
        {
        }

        public void OnItemPlacementFinished()
        {
            ToggleAttachmentPoints(~default(AttachmentPointType), true);
        }

        public Transform GetAlignmentTransform()
        {
            return alignmentTransform;
        }
    }
}
