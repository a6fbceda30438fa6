/*
 * Declares what the placement system needs from an item: its transform, colliders, indicators and
 * item data, its parent and child items linked through attachment points, and hooks for outlining,
 * physics and position, rotation or placement changes. The validation code reads the transform,
 * colliders, child items and item data from it.
 */
using System.Collections.Generic;
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.PlacementSystem
{
	public interface IPlaceableItem
	{
		Transform GetTransform();
		ItemInstance GetItemInstance();
		Collider[] GetColliders();
		GroundIndicator[] GetGroundIndicators();
		GameObject[] GetDirectionIndicators();
		IPlaceableItem GetParentPlaceableItem();
		AttachmentPoint GetParentAttachmentPoint();
		IPlaceableItem[] GetChildPlaceableItems();
		/// <summary>
		/// The default argument is the bitwise complement of zero, so every bit of the type filter
		/// is set.
		/// </summary>
		IEnumerable<AttachmentPoint> GetAvailableAttachmentPoints(AttachmentPointType type = ~default(AttachmentPointType));
		void ToggleAttachmentPoints(AttachmentPointType typeToToggle, bool show);
		void Outline(Color32 outlineColor);
		void RemoveOutline();
		void TogglePhysics(bool physicsEnabled);
		void SetToParentPlaceableItem(IPlaceableItem parentPlaceableItem, AttachmentPoint attachmentPoint);
		void RemoveFromParentPlaceableItem(bool updateWarningIcon = true);
		void OnItemPositionUpdated();
		void OnItemRotationUpdated();
		void OnItemPlacementFinished();
		Transform GetAlignmentTransform();
	}
}
