/*
 * Drives interactive placement of one item at a time: a start call caches the item, detaches it
 * from any parent and shows the build grid, then a per-frame update casts a ray from the cursor
 * and moves the item in one of three ways, by wall, by attachment point on another item, or by
 * ground. Each positioning routine writes the shared validity flags that SetOutlines, CanPlaceItem
 * and the red, white or blue outlines read. Committing goes through
 * SaveCurrentItemBeingMovedPosition or RevertPlacement, and StopPlacingItem must follow to restore
 * physics and clear the static state. All state is static, so only one item can be in placement at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.InputSystem;
using BigAmbitions.InteriorDesigner;
using BigAmbitions.Items;
using DG.Tweening;
using Extensions;
using Helpers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BigAmbitions.PlacementSystem
{
    public static class PlacementSystem
    {
        /// <summary>
        /// Cursor-drift tolerance as a fraction of screen height; on a 1080-pixel screen a click or
        /// right-click that moves more than 10.8 pixels counts as a drag, not a place or rotate.
        /// </summary>
        private const float MaxDistanceForInteraction = 0.01f;
        private const float ObjectRotationAnimSeconds = 0.1f;
        
        /// <summary>
        /// Optional overrides for outline colouring, tested in insertion order by SetOutlines; the
        /// first one whose predicate matches wins.
        /// </summary>
        private static readonly List<PlacementOutlineAltBehavior> PlacementOutlineAltBehaviors = new List<PlacementOutlineAltBehavior>();
        /// <summary>
        /// Starts as the opposite of IsNewItemPlacementValid (false at this point, so true) so that
        /// the first SetOutlines call never hits its "nothing changed" early return.
        /// </summary>
        private static bool WasLastItemPlacementValid = !IsNewItemPlacementValid;
        
        public static Action onPlacementModeEnd;
        public static Action onPlacementModeStart;
        /// <summary>
        /// Dereferenced without a null check in StartPlacingItem and StopPlacingItem, so it must be
        /// assigned before placement begins.
        /// </summary>
        public static IBuildingGrid currentBuildingGrid;
        /// <summary>
        /// Optional; when null the grid uses height index 0 and roof items keep their current
        /// height.
        /// </summary>
        public static IMultipleHeightsBuildingController multipleHeightsBuildingController;
        
        public static Camera mainCamera;
        public static Action onTriedToPlaceInBlockedArea;
        public static Action onItemPlaced;
        public static Action onItemRotated;
        
        public static bool snapFreePlacement;
        public static bool placedInBlockedArea;

        /// <summary>
        /// Snapshot taken in StartPlacingItem; with InitialPlacementRotation and the Initial*
        /// parent fields it lets RevertPlacement put the item back.
        /// </summary>
        public static Vector3 initialPlacementPosition;
        /// <summary>
        /// Parent and attachment point the item would be committed to; updated while hovering
        /// attachment points and passed to SetItemPosition on save.
        /// </summary>
        public static IPlaceableItem lastParentItem;
        public static AttachmentPoint lastAttachmentPoint;

        private static Transform TransformCached;
        private static ItemInstance ItemInstanceCached;
        private static Item ItemCached;
        
        /// <summary>
        /// True while a snap-rotation tween runs; it blocks further rotation input, outline updates
        /// and CanPlaceItem until the tween completes.
        /// </summary>
        private static bool IsItemRotating;
        /// <summary>
        /// Set by CheckFreeRotation and consumed by UpdateItemPosition on the first frame after
        /// free rotation ends, to warp the cursor back.
        /// </summary>
        private static bool WasItemRotatingFreelyLastFrame;
        private static bool IsNewItemPlacementValid;
        
        /// <summary>
        /// Screen positions captured on button press, compared on release to tell a click from a
        /// drag.
        /// </summary>
        private static Vector2 MouseLeftClickStartPosition;
        private static Vector2 MouseRightClickStartPosition;

        private static IPlaceableItem InitialParentPlaceableItem;
        private static AttachmentPoint InitialParentAttachmentPoint;
        private static Quaternion InitialPlacementRotation;

        private static readonly Color32 RedColor = new Color32(255, 0, 0, 255);
        private static readonly Color32 BlueColor = new Color32(0, 0, 255, 255);
        private static readonly Color32 WhiteColor = new Color32(255, 255, 255, 255);

        /// <summary>
        /// Last world point the item was legitimately positioned at; used to return the cursor
        /// after free rotation and as the shader cursor position.
        /// </summary>
        private static Vector3 LastValidHit;
        /// <summary>
        /// Forces SetOutlines to re-run while an alt behaviour was last applied, even if validity
        /// did not change, so the default colours come back once no predicate matches.
        /// </summary>
        private static bool LastAltBehaviorUsed;
        
        /// <summary>
        /// Placement mode is defined solely by a non-null current item, so StopPlacingItem clearing
        /// it ends the mode.
        /// </summary>
        public static bool IsInPlacementMode => CurrentPlaceableItemBeingPlaced != null;

        public static IPlaceableItem CurrentPlaceableItemBeingPlaced { get; private set; }

        /// <summary>
        /// Unity calls this before scene load on entering play mode, so stale static state cannot
        /// survive when domain reload is disabled in the editor.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticData()
        {
            CurrentPlaceableItemBeingPlaced = null;
            TransformCached = null;
            ItemInstanceCached = null;
            ItemCached = null;
            IsItemRotating = false;
            IsNewItemPlacementValid = false;
            WasLastItemPlacementValid = !IsNewItemPlacementValid;
            lastAttachmentPoint = null;
            lastParentItem = null;
            InitialParentPlaceableItem = null;
            InitialParentAttachmentPoint = null;
            LastAltBehaviorUsed = false;
        }

        /// <summary>
        /// True on the press frame of either the mouse button or the bound primary action.
        /// </summary>
        public static bool PlaceInputPressed => InputActionHelper.WasLeftClickPressedThisFrame() ||
                                                InputActionHelper.Pressed(PlayerAction.PrimaryAction);

        public static bool PlaceInputReleased => InputActionHelper.WasLeftClickReleasedThisFrame() ||
                                                InputActionHelper.Released(PlayerAction.PrimaryAction);

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is the rotate key, or a right-click
        /// released without dragging past the tolerance.
        /// </summary>
        private static bool RotateInputTriggered => InputActionHelper.Pressed(PlayerAction.RotateFurniture) || 
                                                    InputActionHelper.WasRightClickReleasedThisFrame() && 
                                                    !HasMovedCursorTooMuchSinceStart(MouseRightClickStartPosition);

        private static bool InvertItemRotationInputTriggered => InputActionHelper.Pressing(PlayerAction.InvertRotation);

        /// <summary>
        /// Free rotation needs both the free-placement modifier held and the right mouse button
        /// down.
        /// </summary>
        private static bool FreeRotateInputTriggering => InputActionHelper.Pressing(PlayerAction.FreePlacement) &&
                                                         InputActionHelper.IsRightClickBeingPressedThisFrame();

        private static bool IsRaycastHitInBlockedArea(RaycastHit hit)
        {
            // Only hits whose transform has an InteriorElement with placementBlocked set count as
            // blocked; any other hit is not blocked.
            return hit.transform.GetComponent<InteriorElement>()?.placementBlocked ?? false;
        }

        private static bool HasMovedCursorTooMuchSinceStart(Vector2 startPosition)
        {
            // Compares squared lengths to avoid a square root; the threshold is (height × 0.01)²,
            // so 1080 px gives 116.64.
            return (startPosition - InputActionHelper.GetCursorPosition()).SqrMagnitude() >
                   Screen.height * MaxDistanceForInteraction * Screen.height * MaxDistanceForInteraction;
        }

        /// <summary>
        /// Begins placement mode for the given item; a null item logs an error and leaves the mode
        /// off, since the property is assigned null.
        /// </summary>
        public static void StartPlacingItem(IPlaceableItem itemToStartPlacing)
        {
            CurrentPlaceableItemBeingPlaced = itemToStartPlacing;
            
            if (CurrentPlaceableItemBeingPlaced == null)
            {
                Debug.LogError("Trying to place null item!");
                return;
            }

            TransformCached = CurrentPlaceableItemBeingPlaced.GetTransform();
            ItemInstanceCached = CurrentPlaceableItemBeingPlaced.GetItemInstance();
            ItemCached = ItemInstanceCached.ItemCached;
            // Tags the moving object so other code can tell it apart; StopPlacingItem resets it to
            // "Untagged".
            TransformCached.tag = "ItemBeingMoved";
            InitialParentPlaceableItem = CurrentPlaceableItemBeingPlaced.GetParentPlaceableItem();
            lastParentItem = InitialParentPlaceableItem;
            InitialParentAttachmentPoint = CurrentPlaceableItemBeingPlaced.GetParentAttachmentPoint();
            lastAttachmentPoint = InitialParentAttachmentPoint;
            initialPlacementPosition = TransformCached.position;
            InitialPlacementRotation = TransformCached.rotation;
            // Cleared so a stale right-click origin from an earlier session cannot affect the
            // first rotate check.
            MouseRightClickStartPosition = Vector2.zero;

            // Detaches from the old parent and drops the parent's saved record of this child by
            // id; SetItemPosition re-adds a record when the item is committed to a parent again.
            if (InitialParentPlaceableItem != null)
            {
                InitialParentPlaceableItem.GetItemInstance().stackedItems.RemoveAll(x=>ItemInstanceCached.id == x.childId);
                CurrentPlaceableItemBeingPlaced.RemoveFromParentPlaceableItem();
            }

            // Physics is off while moving so the item does not fall or push other objects;
            // StopPlacingItem turns it back on.
            CurrentPlaceableItemBeingPlaced.TogglePhysics(false);
            CurrentPlaceableItemBeingPlaced.SetPlacementIndicatorsVisibility(true, true);
            // ~default sets every flag bit, so every attachment point type on the moving item is
            // toggled with false.
            CurrentPlaceableItemBeingPlaced.ToggleAttachmentPoints(~default(AttachmentPointType), false);
            if (InitialParentAttachmentPoint != null)
            {
                // Marks the original attachment point as a valid target, since the item can always
                // go back there.
                InitialParentAttachmentPoint.SetVisualizationColor(AttachmentPoint.validColor);
            }
            
            // Wall-mounted items use the wall grid and everything else the ground grid, on the
            // current floor or floor 0.
            var gridType = ItemCached.wallMounted ? GridType.Wall : GridType.Ground;
            var heightIndex = multipleHeightsBuildingController?.GetCurrentHeightIndex() ?? 0;
            
            currentBuildingGrid.ShowGrid(gridType, heightIndex);
        }

        /// <summary>
        /// Per-frame entry point while placing: records input origins, moves the item by its kind,
        /// refreshes outlines and pushes any new position into the item instance.
        /// </summary>
        public static void UpdateItemPosition()
        {
            if (PlaceInputPressed) 
                MouseLeftClickStartPosition = InputActionHelper.GetCursorPosition();

            snapFreePlacement = InputActionHelper.Pressing(PlayerAction.FreePlacement);
            // Logged on every frame the free-placement modifier is held, not once per use.
            if(snapFreePlacement) 
                FreePlacementAnalyticsTracker.TrackFreePlacement();

            if (InputActionHelper.WasRightClickPressedThisFrame())
            {
                MouseRightClickStartPosition = InputActionHelper.GetCursorPosition();
            }

            // On the first frame after free rotation stops, the cursor is moved to the screen
            // point of the last valid position and the camera-rotate action reset, so the item
            // does not jump to where the cursor drifted while rotating; the item is not moved this
            // frame.
            if (WasItemRotatingFreelyLastFrame && !FreeRotateInputTriggering)
            {
                InputActionHelper.SetCursorPosition(mainCamera.WorldToScreenPoint(LastValidHit));
                Shader.SetGlobalVector(CursorPosition, LastValidHit);
                WasItemRotatingFreelyLastFrame = false;
                    
                InputActionHelper.Reset(PlayerAction.RotateCamera);
                    
                return;
            }
            
            // Kept so the instance data and the OnItemPositionUpdated callback are only touched
            // when something really moved.
            var previousPosition = TransformCached.position;
            var ray = mainCamera.ScreenPointToRay(InputActionHelper.GetCursorPosition());

            // Wall mounting takes priority over stacking; an item with a stack type is tried on
            // attachment points first and falls back to the ground.
            if (ItemCached.wallMounted)
            {
                UpdateWallItemPosition(ray);
            }
            else if (ItemCached.stackType != AttachmentPointType.None)
            {
                UpdateStackItemPosition(ray);
            }
            else
            {
                UpdateGroundItemPosition(ray);
            }

            // Skipped during a rotation tween because validity is not recomputed reliably
            // mid-animation.
            if(!IsItemRotating)
                SetOutlines();

            if (previousPosition != TransformCached.position)
            {
                ItemInstanceCached.position = TransformCached.position;
                CurrentPlaceableItemBeingPlaced.OnItemPositionUpdated();
            }
        }

        /// <summary>
        /// Positions a wall-mounted item from a 100-unit raycast; a miss on walls still follows the
        /// cursor on the ground, facing +Z, but stays invalid.
        /// </summary>
        private static void UpdateWallItemPosition(Ray ray)
        {
            // A wall miss invalidates placement before the ground fallback, so the item can follow
            // the cursor without being placeable there.
            if (!Physics.Raycast(ray, out RaycastHit hit, 100f, LayerHelper.wallPlacementLayerMask))
            {
                IsNewItemPlacementValid = false;
                
                if (!Physics.Raycast(ray, out RaycastHit groundHit, 100f, LayerHelper.groundLayerMask))
                {
                    return;
                }

                TransformCached.forward = Vector3.forward;
                
                TransformCached.position = snapFreePlacement
                    ? groundHit.point
                    : MathHelper.RoundVectorToNextValue(groundHit.point, ItemCached.gridSize);
                
                return;
            }

            LastValidHit = hit.point;

            // Faces the item along the surface normal so it sits flat against the wall.
            TransformCached.forward = hit.normal;
            
            var calculatedPosition = snapFreePlacement
                ? hit.point
                : MathHelper.RoundVectorToNextValue(hit.point, ItemCached.gridSize);

                // Grid snapping is undone on the axis the wall's up points along, keeping the item
                // flush with the wall face; for a wall whose up is forward and a hit at z 3.27, z
                // stays 3.27 whatever the rounded value was, while x and y keep their snapped
                // values.
                var upVector = hit.transform.up;
                
                if (upVector == Vector3.forward || 
                    upVector == Vector3.back)
                {
                    calculatedPosition.z = hit.point.z;
                }
                else if (upVector == Vector3.left ||
                         upVector == Vector3.right)
                {
                    calculatedPosition.x = hit.point.x;
                }
                
                
            TransformCached.position = calculatedPosition;
            // Pushes the new transform into the physics scene so the overlap checks in
            // PlacementValidation see this frame's position.
            Physics.SyncTransforms();

            if (IsRaycastHitInBlockedArea(hit))
            {
                IsNewItemPlacementValid = false;
                placedInBlockedArea = true;
            }
            else
            {
                placedInBlockedArea = false;

                // Only the face whose normal equals the wall's up axis accepts items; hitting any
                // other face, such as an edge or back, is invalid.
                if (hit.normal != hit.transform.up)
                {
                    IsNewItemPlacementValid = false;
                }
                else
                {
                    IsNewItemPlacementValid = PlacementValidation.IsWallPlacementValid(CurrentPlaceableItemBeingPlaced, 
                        LayerHelper.groundLayerMask | LayerHelper.interactiveItemsAndOutlinedLayerMask |
                        LayerHelper.humanLayerMask | LayerHelper.wallsLayerMask);
                }
            }
        }

        /// <summary>
        /// Positions a stackable item on a compatible attachment point under the cursor, or falls
        /// back to ground placement when none is hit.
        /// </summary>
        private static void UpdateStackItemPosition(Ray ray)
        {
            // Free rotation is refused on points that dictate rotation: the modifier action is
            // reset and normal positioning continues; otherwise the item turns in place, is
            // revalidated and is not moved this frame.
            if (FreeRotateInputTriggering)
            {
                
                if (lastAttachmentPoint != null && lastAttachmentPoint.SnapRotationToAttachment)
                {
                    InputActionHelper.Reset(PlayerAction.FreePlacement);
                }
                else
                {
                    CheckRotation(ray);
                    if ((ItemCached.type & ItemType.OnlyParentCollidable) > 0)
                    {
                        IsNewItemPlacementValid = true;
                    }
                    else
                    {
                        IsNewItemPlacementValid = PlacementValidation.IsGroundPlacementValid(CurrentPlaceableItemBeingPlaced, CollisionCheckMask);
                    }
                    return;
                }
            }    
                // A hit counts only if it is an AttachmentPoint whose type flags share at least
                // one bit with the item's stack type.
                if (Physics.Raycast(ray, out RaycastHit hit, 100f, LayerHelper.guidersLayerMask) && 
                    hit.transform.TryGetComponent(out AttachmentPoint attachmentPoint) && 
                    (attachmentPoint.AttachmentPointType & ItemCached.stackType) != AttachmentPointType.None)
                {
                    // The owning item is taken to be the attachment point's direct transform
                    // parent.
                    var hitItemTransform = attachmentPoint.transform.parent;
                    var parentPlaceableItemBelonging = hitItemTransform.GetComponent<IPlaceableItem>();

                    // Removes the highlight from the previous parent when the cursor moves to a
                    // different one.
                    if (parentPlaceableItemBelonging != lastParentItem)
                    {
                        lastParentItem?.RemoveOutline();
                    }

                    bool rotationSetByAlignment = false;
                    
                    if (attachmentPoint.SnapPositionToAttachment)
                    {
                        if (attachmentPoint is FactoryMachineAttachmentPoint factoryAttachmentPoint)
                        {
                            var parentAlignmentTransform = factoryAttachmentPoint.AlignmentTransform;
                            var childAlignmentTransform = CurrentPlaceableItemBeingPlaced.GetAlignmentTransform();

                            if (parentAlignmentTransform != null && childAlignmentTransform != null)
                            {
                                // Aligns the child so its alignment transform matches the
                                // parent's: the world rotation is parentRot ×
                                // inverse(childLocalRot), and the position is offset back by the
                                // rotated local position, so the child's alignment point lands on
                                // the parent's; height is kept from the current transform.
                                Quaternion deltaRotation = parentAlignmentTransform.rotation *
                                                           Quaternion.Inverse(childAlignmentTransform.localRotation);

                                Vector3 newPosition = parentAlignmentTransform.position -
                                                      deltaRotation * childAlignmentTransform.localPosition;
                                
                                newPosition.y = TransformCached.position.y;
                                
                                LastValidHit = newPosition;
                                TransformCached.rotation = deltaRotation;
                                ItemInstanceCached.yRotation = TransformCached.eulerAngles.y;
                                rotationSetByAlignment = true;
                            }
                            else
                            {
                                LastValidHit = attachmentPoint.transform.position;
                            }
                        }
                        else
                        {
                            LastValidHit = attachmentPoint.transform.position;
                        }
                    }
                    else
                    {
                        // Without free placement, the grid is applied relative to the parent's
                        // position rather than the world origin, and the hit height is restored
                        // after rounding; for a parent at x 1.3 and a rounded local x of 1.0, the
                        // world x becomes 2.3.
                        if (!snapFreePlacement)
                        {
                            var y = hit.point.y;
                            var parentPosition = parentPlaceableItemBelonging.GetTransform().position;
                            hit.point -= parentPosition;
                            hit.point = MathHelper.RoundVectorToNextValue(hit.point,
                                ItemCached.gridSize);
                            hit.point += parentPosition;
                            hit.point = new Vector3(hit.point.x, y, hit.point.z);
                        }

                        LastValidHit = hit.point;
                    }

                    UpdatePositionOfCurrentItem(LastValidHit);

                    // While a rotation tween runs the remembered attachment point is frozen, so
                    // rotating cannot change the commit target.
                    if (!IsItemRotating && lastAttachmentPoint != attachmentPoint)
                    {
                        lastAttachmentPoint = attachmentPoint;
                    }
                    
                    lastParentItem = parentPlaceableItemBelonging;
                    lastParentItem?.Outline(BlueColor);
                
                    // Tilt (x, z) always follows the attachment point; yaw is taken from it only
                    // when the point snaps rotation and alignment did not already set the
                    // rotation.
                    var parentEuler = attachmentPoint.transform.eulerAngles;

                    if (attachmentPoint.SnapRotationToAttachment && !rotationSetByAlignment)
                    {
                        ItemInstanceCached.yRotation = parentEuler.y;
                    }

                    if (!rotationSetByAlignment)
                    {
                        TransformCached.eulerAngles =
                            new Vector3(parentEuler.x, ItemInstanceCached.yRotation, parentEuler.z);
                    }

                    // Player rotation is allowed only on points that leave rotation free.
                    if (!attachmentPoint.SnapRotationToAttachment && !rotationSetByAlignment)
                    {
                        CheckRotation(ray);
                    }

                    Shader.SetGlobalVector(CursorPosition, LastValidHit);
                }
                else
                {
                    // Leaving an attachment point clears the parent and target and flattens any
                    // tilt inherited from it, keeping only the yaw.
                    if (lastParentItem != null)
                    {
                        lastParentItem.RemoveOutline();
                        lastParentItem = null;
                        lastAttachmentPoint = null;
                        TransformCached.eulerAngles = new Vector3(0, ItemInstanceCached.yRotation, 0);
                    }

                    UpdateGroundItemPosition(ray);
                }
             
        }

        /// <summary>
        /// Positions a floor item at the ground raycast hit, snapped to the item's grid unless free
        /// placement is held, and adjusted to ceiling height for roof items.
        /// </summary>
        private static void UpdateGroundItemPosition(Ray ray)
        {
            // Rotation input is handled before positioning; during free rotation the item only
            // turns and is revalidated, staying where it was.
            CheckRotation(ray);

            if (FreeRotateInputTriggering)
            {
                if ((ItemCached.type & ItemType.OnlyParentCollidable) > 0)
                {
                    IsNewItemPlacementValid = true;
                }
                else
                {
                    IsNewItemPlacementValid = PlacementValidation.IsGroundPlacementValid(CurrentPlaceableItemBeingPlaced, CollisionCheckMask);
                }
                return;
            }
            
            // A miss leaves the item where it was, marks it invalid and clears the blocked flag,
            // so CanPlaceItem does not raise the blocked-area event.
            if (!Physics.Raycast(ray, out RaycastHit hit, 100f, LayerHelper.groundLayerMask))
            {
                IsNewItemPlacementValid = false;
                placedInBlockedArea = false;
                return;
            }
            
            if (IsRaycastHitInBlockedArea(hit))
            {
                IsNewItemPlacementValid = false;
                placedInBlockedArea = true;
                return;
            }
            
            placedInBlockedArea = false;
            LastValidHit = hit.point;

            var freePlacementPosition = hit.point;
            // The ceiling check runs on the raw point and again on the snapped point, because
            // rounding can move the item to a position where it no longer fits; either failure
            // leaves the item unmoved.
            if (!TryPlaceItemOnRoof(ref freePlacementPosition)) return;
            if (snapFreePlacement)
            {
                UpdatePositionOfCurrentItem(freePlacementPosition);
                return;
            }

            var roundedPosition = MathHelper.RoundVectorToNextValue(freePlacementPosition, ItemCached.gridSize);
            // Only x and z are grid-snapped; height comes from the raycast or ceiling.
            roundedPosition.y = freePlacementPosition.y;
            
            if (!TryPlaceItemOnRoof(ref roundedPosition)) return;
            UpdatePositionOfCurrentItem(roundedPosition);
        }

        /// <summary>
        /// Applies only to items flagged snapToCeiling; on success the y coordinate is replaced
        /// with the ceiling height, and on failure placement is marked invalid and false tells the
        /// caller not to move the item.
        /// </summary>
        private static bool TryPlaceItemOnRoof(ref Vector3 itemPosition)
        {
            if (!ItemCached.snapToCeiling) return true;
            if (multipleHeightsBuildingController == null ||
                multipleHeightsBuildingController.FitsInPosition(itemPosition, ItemCached))
            {
                itemPosition.y = GetCeilingYPositionForRoofObject(itemPosition);
                return true;
            }
            
            IsNewItemPlacementValid = false;
            return false;
        }

        private static float GetCeilingYPositionForRoofObject(Vector3 itemPosition)
        {
            // With no height controller the item's current y is returned, so the height does not
            // change.
            return multipleHeightsBuildingController?.GetCeilingYPositionForRoofObject(itemPosition) ??
                   TransformCached.position.y;
        }

        /// <summary>
        /// Moves the item and recomputes validity; items flagged OnlyParentCollidable skip the
        /// overlap test and are always valid here.
        /// </summary>
        private static void UpdatePositionOfCurrentItem(Vector3 newPosition)
        {
            TransformCached.position = newPosition;
            if ((ItemCached.type & ItemType.OnlyParentCollidable) > 0)
            {
                IsNewItemPlacementValid = true;
                return;
            }
            // Needed before the overlap query so it tests the new position rather than the last
            // simulated one.
            Physics.SyncTransforms();

            IsNewItemPlacementValid = PlacementValidation.IsGroundPlacementValid(CurrentPlaceableItemBeingPlaced, CollisionCheckMask); 
        }

        
        /// <summary>
        /// Updates outline colours from the validity flag: red on the item and its children when
        /// invalid, none on the item and white on the parent when valid, unless an alt behaviour
        /// handles it.
        /// </summary>
        private static void SetOutlines()
        {
            if (CurrentPlaceableItemBeingPlaced == null)
            {
                return;
            }
            
            // Skipped when validity is unchanged, but re-run every call while an alt behaviour was
            // last used.
            if (IsNewItemPlacementValid == WasLastItemPlacementValid && !LastAltBehaviorUsed) return;
                
            WasLastItemPlacementValid = IsNewItemPlacementValid;
                
            IPlaceableItem moved = CurrentPlaceableItemBeingPlaced;
            // The collider PlacementValidation last reported as overlapping, passed to alt
            // behaviours so they can decide based on what is in the way.
            Collider overlapping = PlacementValidation.CurrentOverlappingCollider;
            
            var altBehavior = PlacementOutlineAltBehaviors.FirstOrDefault(
                x => (x.predicate != null) && x.predicate.Invoke(moved, overlapping)
            );

            if (altBehavior != null)
            {
                var action = IsNewItemPlacementValid ? altBehavior.onPlacementValid : altBehavior.onPlacementInvalid;
                // A matching behaviour with no action for the current validity falls through to
                // the default colouring.
                if (action != null)
                {
                    action?.Invoke(moved, overlapping);
                    LastAltBehaviorUsed = true;
                    return;
                }
            }

            if (IsNewItemPlacementValid)
            {
                moved.RemoveOutline();

                if (lastParentItem != null)
                {
                    lastParentItem.Outline(WhiteColor);
                }
                
                foreach (var child in moved.GetChildPlaceableItems())
                {
                    child.RemoveOutline();
                }

                LastAltBehaviorUsed = false;
            }
            else
            {
                moved.Outline(RedColor);
                
                if (lastParentItem != null)
                {
                    lastParentItem.RemoveOutline();
                }
                foreach (var child in moved.GetChildPlaceableItems())
                {
                    child.Outline(RedColor);
                }
                
                LastAltBehaviorUsed = false;
            }
        }

        private static void CheckRotation(Ray ray)
        {
            // No new rotation starts while a snap tween is running; free rotation takes precedence
            // over snap rotation.
            if (IsItemRotating) return;

            if (FreeRotateInputTriggering)
            {
                CheckFreeRotation(ray);

            }
            else if (RotateInputTriggered)
            {
                CheckSnapRotation();
            }
        }

        /// <summary>
        /// Turns the item to face the cursor's projection on a horizontal plane through the item's
        /// pivot; if the ray is parallel to the plane, the facing is left unchanged.
        /// </summary>
        private static void CheckFreeRotation(Ray ray)
        {
            Plane groundPlane = new Plane(Vector3.up, TransformCached.position);

            if (!groundPlane.Raycast(ray, out float distance)) return;
            Vector3 lookDirection = ray.GetPoint(distance) - TransformCached.position;
            lookDirection.y = 0;
                         
            // The 0.001 squared threshold (about 0.03 units) avoids LookRotation on a near-zero
            // vector when the cursor is over the pivot.
            if (lookDirection.sqrMagnitude > 0.001f)
            {
                var lookRotation = Quaternion.LookRotation(lookDirection);
                ItemInstanceCached.yRotation = lookRotation.eulerAngles.y;
                var currentEuler = TransformCached.eulerAngles;
                TransformCached.eulerAngles = new Vector3(currentEuler.x, ItemInstanceCached.yRotation, currentEuler.z);
                Physics.SyncTransforms();
            }          
            
            WasItemRotatingFreelyLastFrame = true;
        }

        /// <summary>
        /// Advances yaw by one step and snaps it to a multiple of the step; with yRotation 30 and a
        /// 90-degree step, 120 becomes 120 − 30 = 90, and inverted 30 − 90 = −60 becomes 0, while 0
        /// inverted gives −90, then 270.
        /// </summary>
        private static void CheckSnapRotation()
        {
            float newRotation = ItemInstanceCached.yRotation +
                                ItemCached.degreesPerRotation * (InvertItemRotationInputTriggered ? -1.0f : 1.0f);

            newRotation -= newRotation % ItemCached.degreesPerRotation;
                         
            if (newRotation > 360) 
                newRotation -= 360;
                         
            if (newRotation < 0) 
                newRotation += 360;

            ItemInstanceCached.yRotation = newRotation;
                         
            var currentEuler = TransformCached.eulerAngles;
            var newRotationVector3 = new Vector3(currentEuler.x, ItemInstanceCached.yRotation, currentEuler.z);
                        
            // Held true until the tween completes, blocking CanPlaceItem, outline updates and
            // further rotation meanwhile.
            IsItemRotating = true;
            
            // SetUpdate(true) runs the tween independently of Time.timeScale, and SetLink kills it
            // if the item's GameObject is destroyed; physics is synced and onItemRotated fires
            // only on completion.
            TransformCached.DORotate(newRotationVector3, ObjectRotationAnimSeconds)
                .OnComplete(()=>
                {
                    IsItemRotating = false;
                    Physics.SyncTransforms();
                    onItemRotated?.Invoke();
                })
                .SetUpdate(true)
                .SetLink(TransformCached.gameObject);
            
            // Called immediately, while the visual rotation is still animating toward the new yaw.
            CurrentPlaceableItemBeingPlaced.OnItemRotationUpdated();
        }

        /// <summary>
        /// Restores the starting position, rotation and parent, then commits them like a normal
        /// save, so the item is re-attached to its original parent and onItemPlaced fires.
        /// </summary>
        public static void RevertPlacement()
        {
            ItemInstanceCached.position = initialPlacementPosition;
            TransformCached.position = initialPlacementPosition;
            TransformCached.rotation = InitialPlacementRotation;

            lastParentItem = InitialParentPlaceableItem;
            lastAttachmentPoint = InitialParentAttachmentPoint;

            CurrentPlaceableItemBeingPlaced.RemoveOutline();
            foreach (var child in CurrentPlaceableItemBeingPlaced.GetChildPlaceableItems())
            {
                child.RemoveOutline();
            }

            SaveCurrentItemBeingMovedPosition();
        }

        /// <summary>
        /// Checked on place input; a blocked area raises its event and always refuses, even if the
        /// other conditions hold.
        /// </summary>
        public static bool CanPlaceItem()
        {
            if (placedInBlockedArea)
            {
                onTriedToPlaceInBlockedArea?.Invoke();
                return false;
            }
            
            // A left press dragged past the tolerance is treated as a drag, not a place; placement
            // also waits for any rotation tween to finish.
            return IsNewItemPlacementValid && 
                   !IsItemRotating &&
                   !HasMovedCursorTooMuchSinceStart(MouseLeftClickStartPosition);
        }

        /// <summary>
        /// Commits the current transform and the remembered parent and attachment point without
        /// animation.
        /// </summary>
        public static void SaveCurrentItemBeingMovedPosition()
        {
            SetItemPosition(CurrentPlaceableItemBeingPlaced, TransformCached.position, TransformCached.rotation,
                TransformCached.eulerAngles.y, lastParentItem, lastAttachmentPoint, false);
            
            onItemPlaced?.Invoke();
        }

        /// <summary>
        /// Undoes everything StartPlacingItem did and clears the cached state; it must only be
        /// called while an item is being placed, as the cached references are used unchecked.
        /// </summary>
        public static void StopPlacingItem()
        {
            TransformCached.tag = "Untagged";
            CurrentPlaceableItemBeingPlaced.RemoveOutline();
            CurrentPlaceableItemBeingPlaced.TogglePhysics(true);
            CurrentPlaceableItemBeingPlaced.SetPlacementIndicatorsVisibility(false, true);
            CurrentPlaceableItemBeingPlaced.OnItemPlacementFinished();

            foreach (var child in CurrentPlaceableItemBeingPlaced.GetChildPlaceableItems())
            {
                child.RemoveOutline();
            }

            // The parent may still be highlighted blue or white from hovering an attachment point.
            lastParentItem?.RemoveOutline();
            
            currentBuildingGrid.HideGrid();
            
            CurrentPlaceableItemBeingPlaced = null;
            
            TransformCached = null;
            ItemInstanceCached = null;
            ItemCached = null;
            IsItemRotating = false;
            IsNewItemPlacementValid = false;
            WasLastItemPlacementValid = !IsNewItemPlacementValid;
            lastAttachmentPoint = null;
            lastParentItem = null;
            InitialParentPlaceableItem = null;
            InitialParentAttachmentPoint = null;
        }
        
        /// <summary>
        /// Detaches the item from any parent first, then re-attaches it and adds a stacked-item
        /// record when both a parent and a live attachment point are given; the instance data is
        /// written immediately, or after the move animation when animate is true.
        /// </summary>
        public static void SetItemPosition(IPlaceableItem placeableItem, Vector3 position, SerializableQuaternion rotation, float yRotation, 
            IPlaceableItem parentPlaceableItem, AttachmentPoint attachmentPoint, bool animate, Action<IPlaceableItem> onPlaced = null)
        {
            var placeableTransform = placeableItem.GetTransform();
            var placeableItemInstance = placeableItem.GetItemInstance();
            placeableItem.RemoveFromParentPlaceableItem();
                        
            if (parentPlaceableItem != null && attachmentPoint)
            {
                placeableItem.SetToParentPlaceableItem(parentPlaceableItem, attachmentPoint);
                // The record stores the point's index among the parent's available points after
                // attaching; if the point is not in that list, IndexOf gives −1.
                var attachmentPoints = parentPlaceableItem.GetAvailableAttachmentPoints().ToArray();
                var index = Array.IndexOf(attachmentPoints, attachmentPoint);
                
                parentPlaceableItem.GetItemInstance().stackedItems.Add(new AttachableChild
                {
                    attachmentIndex = index,
                    childId = placeableItemInstance.id,
                    childItemName = placeableItemInstance.itemName
                });
            }
            
            if(!animate)
            {
                placeableTransform.position = position;
                placeableTransform.rotation = rotation;
                SavePositions(placeableItemInstance, position, rotation, yRotation, placeableItem, onPlaced);
            }
            else
            {
                // When animated, the instance data stays at its old values until the animation's
                // completion callback runs SavePositions.
                placeableTransform.gameObject.MoveAndRotateAnim(position, rotation, 0.2f,
                    0.8f, () => { SavePositions(placeableItemInstance, position, rotation, yRotation, placeableItem, onPlaced); });
            }
        }

        /// <summary>
        /// Writes the final pose to the item instance and copies every child's current world
        /// position and yaw into its own instance, since children move with the parent's transform.
        /// </summary>
        private static void SavePositions(ItemInstance placeableItemInstance, Vector3 position, SerializableQuaternion rotation,
            float yRotation, IPlaceableItem placeableItem, Action<IPlaceableItem> onPlaced)
        {
            placeableItemInstance.position = position;
            placeableItemInstance.yRotation = yRotation;

            foreach (var childPlaceableItem in placeableItem.GetChildPlaceableItems())
            {
                ItemInstance childInstance = childPlaceableItem.GetItemInstance();
                if (childInstance != null)
                {
                    childInstance.position = childPlaceableItem.GetTransform().position;
                    childInstance.yRotation = childPlaceableItem.GetTransform().eulerAngles.y;
                }
            }

            onPlaced?.Invoke(placeableItem);
        }

        /// <summary>
        /// Extension method that shows or hides the ground renderers and direction objects of an
        /// item; with setChildren it also applies to direct children whose stack type includes
        /// Machine, one level deep only, because the recursive call leaves setChildren false.
        /// </summary>
        public static void SetPlacementIndicatorsVisibility(this IPlaceableItem placeableItem, bool visible, bool setChildren = false)
        {
            foreach (var indicator in placeableItem.GetGroundIndicators())
            {
                if (indicator.renderer)
                {
                    indicator.renderer.enabled = visible;
                }
            }
            
            foreach (var directionIndicator in placeableItem.GetDirectionIndicators())
            {
                directionIndicator.SetActive(visible);
            }

            if (!setChildren)
                return;
            
            foreach (var childPlaceableItem in placeableItem.GetChildPlaceableItems())
            {
                if ((childPlaceableItem.GetItemInstance().ItemCached.stackType & AttachmentPointType.Machine) != 0)
                    childPlaceableItem.SetPlacementIndicatorsVisibility(visible);
            }
        }
        
        /// <summary>
        /// Layers that make a ground or stacked placement invalid on overlap; the mask is rebuilt
        /// on every access.
        /// </summary>
        private static LayerMask CollisionCheckMask => 
            LayerHelper.wallsLayerMask | LayerHelper.interactiveItemsAndOutlinedLayerMask | LayerHelper.humanLayerMask |
         LayerHelper.vehiclesMask | LayerHelper.groundUnplacableLayerMask;
        
        /// <summary>
        /// Shader property ID resolved once; the cursor position is published globally so shaders
        /// can react to it.
        /// </summary>
        private static readonly int CursorPosition = Shader.PropertyToID("_CursorPosition");
        
        /// <summary>
        /// Registering or removing a behaviour refreshes the outlines right away so the change
        /// shows without waiting for the next update.
        /// </summary>
        public static void AddAltBehavior(PlacementOutlineAltBehavior placementOutlineAltBehavior)
        {
            PlacementOutlineAltBehaviors.Add(placementOutlineAltBehavior);
            SetOutlines();
        }
        
        public static void RemoveAltBehavior(PlacementOutlineAltBehavior placementOutlineAltBehavior)
        {
            PlacementOutlineAltBehaviors.Remove(placementOutlineAltBehavior);
            SetOutlines();
        }
    }
}
