/*
 * Decides whether a placeable item may stay where it is. The ground check tests each box, sphere
 * and convex mesh collider of the item against physics overlaps in a layer mask. It ignores the
 * item's own colliders, attachment points and embedded items, then repeats the test for every
 * child item. The wall check casts short rays backwards from the item origin and from each box
 * collider's corners, needs a WallGrid-tagged wall behind each, and then runs the ground check.
 * All overlap queries share one static buffer, and CurrentOverlappingCollider holds the blocking
 * collider from the latest check.
 */
using System.Linq;
using UnityEngine;
using BigAmbitions.Items;
using Helpers;

namespace BigAmbitions.PlacementSystem
{
	public static class PlacementValidation
	{
		/// <summary>
		/// Each margin is taken off the summed extents, so items that only touch or overlap
		/// slightly still pass; walls allow 0.1 where items allow 0.01.
		/// </summary>
		const float ItemOverlappingMargin = 0.01f;
		const float WallOverlappingMargin = 0.1f;

		/// <summary>
		/// The NonAlloc queries store at most 20 hits here, and only the stored hits are checked.
		/// </summary>
		static readonly Collider[] PreAllocatedColliders = new Collider[20];

		/// <summary>
		/// It is reset to null when each check starts and set only when an overlap blocks
		/// placement. It stays null when a wall raycast fails.
		/// </summary>
		public static Collider CurrentOverlappingCollider { get; private set; }
		
		public static bool IsGroundPlacementValid(this IPlaceableItem placeableItem, LayerMask mask, Collider[] collidersToIgnore = null)
		{
			CurrentOverlappingCollider = null;
			Transform transform = placeableItem.GetTransform();
			// With no ignore list, the item ignores every collider under its own transform, so it
			// never collides with itself.
			if (collidersToIgnore == null || collidersToIgnore.Length == 0)
			{
				collidersToIgnore = transform.GetComponentsInChildren<Collider>();
			}
			var colliders = placeableItem.GetColliders();
			foreach (var collider in colliders)
			{
				switch (collider)
				{
					case BoxCollider boxCollider:
						if (IsBoxColliderOverlappingOtherItem(boxCollider, transform, mask, collidersToIgnore)) return false;
						break;
					case SphereCollider sphereCollider:
						if (IsSphereColliderOverlappingOtherItem(sphereCollider, transform, mask, collidersToIgnore)) return false;
						break;
					case MeshCollider meshCollider:
						if (IsConvexMeshColliderOverlappingOtherItem(meshCollider, transform, mask, collidersToIgnore)) return false;
						break;
					// Colliders of other types are logged and skipped, so they never block
					// placement.
					default:
						Debug.LogError($"Can not check collisions for collider of type {collider.GetType()}");
						break;
				}
			}
            
			// also check child placeable items
			var children = placeableItem.GetChildPlaceableItems();
			foreach (var child in children)
			{
				// Children reuse the parent's ignore list, and any failing child fails the whole
				// item.
				if (!IsGroundPlacementValid(child, mask, collidersToIgnore)) return false;
			}
			return true;
		}

		public static bool IsWallPlacementValid(this IPlaceableItem placeableItem, LayerMask placementLayerMask)
		{
			CurrentOverlappingCollider = null;
			Transform transform = placeableItem.GetTransform();
			// These colliders are ignored by the wall rays and passed as the ignore list for the
			// final ground check.
			Collider[] placingObjectColliders = transform.GetComponentsInChildren<Collider>();
			var transformForward = transform.forward;
			var raycastDirection = -transformForward;
			Ray ray = new Ray(Vector3.zero, raycastDirection);
			var raycastLength = 0.25f;
			RaycastHit[] hits = new RaycastHit[8];
			// The ray origin is moved 0.24 forward, and the ray runs backwards 1 unit. It
			// therefore covers from 0.24 in front of the point to 0.76 behind it.
			if (!IsThereAWall(ray, transform.position + transformForward * (raycastLength - ItemOverlappingMargin), placingObjectColliders, hits)) return false;

			var colliders = placeableItem.GetColliders();
			foreach (var collider in colliders)
			{
				switch (collider)
				{
					case BoxCollider boxCollider:
						var boxColliderCenter = boxCollider.center;
						// The corners lie half the size either side of the centre, e.g. size (2,1)
						// and centre (0.5,0) give x from -0.5 to 1.5 and y from -0.5 to 0.5.
						var boxColliderSize = boxCollider.size / 2;
						// The corners are built with z = 0, so they lie on the item's local plane
						// rather than at the collider centre's depth.
						var leftTopCorner = transform.TransformPoint(new Vector3(boxColliderCenter.x - boxColliderSize.x, boxColliderCenter.y + boxColliderSize.y));
						if (!IsThereAWall(ray, leftTopCorner + transformForward * (raycastLength - ItemOverlappingMargin), placingObjectColliders, hits)) return false;
						var rightTopCorner = transform.TransformPoint(new Vector3(boxColliderCenter.x + boxColliderSize.x, boxColliderCenter.y + boxColliderSize.y));
						if (!IsThereAWall(ray, rightTopCorner + transformForward * (raycastLength - ItemOverlappingMargin), placingObjectColliders, hits)) return false;
						var leftBottomCorner = transform.TransformPoint(new Vector3(boxColliderCenter.x - boxColliderSize.x, boxColliderCenter.y - boxColliderSize.y));
						if (!IsThereAWall(ray, leftBottomCorner + transformForward * (raycastLength - ItemOverlappingMargin), placingObjectColliders, hits)) return false;
						var rightBottomCorner = transform.TransformPoint(new Vector3(boxColliderCenter.x + boxColliderSize.x, boxColliderCenter.y - boxColliderSize.y));
						if (!IsThereAWall(ray, rightBottomCorner + transformForward * (raycastLength - ItemOverlappingMargin), placingObjectColliders, hits)) return false;
						// Only box colliders get corner rays; other shapes rely on the origin ray
						// alone.
						break;
				}
			}
			
			// The wall must pass the ground overlap test too, ignoring the same own colliders.
			return IsGroundPlacementValid(placeableItem, placementLayerMask, placingObjectColliders);
		}

		static bool IsBoxColliderOverlappingOtherItem(BoxCollider boxCollider, Transform placeableItemTransform, LayerMask mask, Collider[] collidersToIgnore)
		{
			bool enabledBefore = boxCollider.enabled;
			// A disabled collider reports empty bounds, so it is enabled just long enough to read
			// them and then restored.
			if (!enabledBefore) boxCollider.enabled = true;
			var bounds = boxCollider.bounds;
			Vector3 center = bounds.center;
			Vector3 extents = bounds.extents;
			if (!enabledBefore) boxCollider.enabled = false;
			// The box centre comes from world bounds, while the half size comes from the
			// collider's local size and is rotated by the item's rotation.
			return IsThereColliderOverlappingOtherItem(Physics.OverlapBoxNonAlloc(center, boxCollider.size * 0.5f, PreAllocatedColliders, placeableItemTransform.rotation, mask), center, extents, collidersToIgnore);
		}
		
		static bool IsSphereColliderOverlappingOtherItem(SphereCollider sphereCollider, Transform placeableItemTransform, LayerMask mask, Collider[] collidersToIgnore)
		{
			bool enabledBefore = sphereCollider.enabled;
			if (!enabledBefore) sphereCollider.enabled = true;
			var bounds = sphereCollider.bounds;
			Vector3 center = bounds.center;
			Vector3 extents = bounds.extents;
			if (!enabledBefore) sphereCollider.enabled = false;
			// The sphere query uses the collider's local radius around the world bounds centre.
			return IsThereColliderOverlappingOtherItem(Physics.OverlapSphereNonAlloc(center, sphereCollider.radius, PreAllocatedColliders, mask), center, extents, collidersToIgnore);
		}

		static bool IsConvexMeshColliderOverlappingOtherItem(MeshCollider meshCollider, Transform placeableItemTransform, LayerMask mask, Collider[] collidersToIgnore)
		{
			if (!meshCollider.convex)
			{
				Debug.LogError("Can not check for collisions on non-convex MeshCollider (" + meshCollider.transform.name + ")");
				// Returning false counts as no overlap, so a non-convex mesh does not block
				// placement.
				return false;
			}
            
			bool enabledBefore = meshCollider.enabled;
			if (!enabledBefore) meshCollider.enabled = true;
			var bounds = meshCollider.bounds;
			Vector3 center = bounds.center;
			Vector3 extents = bounds.extents;
			if (!enabledBefore) meshCollider.enabled = false;
			// The world bounds extents serve as half sizes, rotated by the item's rotation.
			return IsThereColliderOverlappingOtherItem(Physics.OverlapBoxNonAlloc(center, extents, PreAllocatedColliders, placeableItemTransform.rotation, mask), center, extents, collidersToIgnore);
		}

		/// <summary>
		/// The candidates are compared only on their X and Z bounds, so height does not matter. For
		/// example, with extents.x 0.5 each and margin 0.01, they overlap on X only when the
		/// centres are less than 0.99 apart.
		/// </summary>
		static bool IsThereColliderOverlappingOtherItem(int count, Vector3 center, Vector3 extents, Collider[] collidersToIgnore)
		{
			for (int i = 0; i < count; i++) {
				Collider collider = PreAllocatedColliders[i];
				if (collidersToIgnore.Contains(collider)) continue;
				if (collider.GetComponent<AttachmentPoint>() != null) continue;
				if (collider.GetComponent<IPlaceableItem>() is { } overlappingObject)
				{
					// Items whose type has the Embedded flag never block placement.
					if ((overlappingObject.GetItemInstance().ItemCached.type & ItemType.Embedded) == ItemType.Embedded) continue;
				}

				float overlappingMargin = collider.gameObject.layer == LayerHelper.WallsLayerIndex ? PlacementValidation.WallOverlappingMargin : PlacementValidation.ItemOverlappingMargin;
				var colliderToConsiderBounds = collider.bounds;
				Vector3 colliderToConsiderCenter = colliderToConsiderBounds.center;
				Vector3 colliderToConsiderExtents = colliderToConsiderBounds.extents;
				float distanceFromThisToThatX = Mathf.Abs(colliderToConsiderCenter.x - center.x);
				bool isOverlappingOnX = extents.x + colliderToConsiderExtents.x - overlappingMargin > distanceFromThisToThatX;
				float distanceFromThisToThatZ = Mathf.Abs(colliderToConsiderCenter.z - center.z);
				bool isOverlappingOnZ = extents.z + colliderToConsiderExtents.z - overlappingMargin > distanceFromThisToThatZ;
				// Both X and Z must overlap for the collider to block.
				if (!isOverlappingOnX || !isOverlappingOnZ) continue;
				CurrentOverlappingCollider = collider;
				return true;
			}
			return false;
		}

		static bool IsThereAWall(Ray ray, Vector3 rayOrigin, Collider[] collidersToIgnore, RaycastHit[] raycastHits)
		{
			// Ray is a struct passed by value, so moving the origin here leaves the caller's ray
			// unchanged for the next corner.
			ray.origin = rayOrigin;
			var hitCount = Physics.RaycastNonAlloc(ray, raycastHits, 1f, LayerHelper.wallPlacementLayerMask);
			if (hitCount == 0) return false;
			// Only the nearest hit that is not ignored decides the result. It must carry the
			// WallGrid tag. The hits come in no set order.
			foreach (var hit in raycastHits.Take(hitCount).Where(x => !collidersToIgnore.Contains(x.collider)).OrderBy(x => x.distance))
			{
				// The first element of the sorted sequence is the nearest non-ignored hit.
				return hit.transform.CompareTag("WallGrid");
			}
			// This is reached when every hit belongs to the item itself.
			return false;
		}
	}
}
