/*
 * Moves placed items in two phases. A first Perform, or an Interact that was not a drag and not
 * over UI, picks the selected item, records its initial pose and attachment, and starts placement.
 * A later Perform finishes the move. A box dropped on a container with capacity becomes a package
 * move; otherwise, if canPlaceItem allows it, the tool returns a HandRevertibleAction, possibly
 * mapped through alternativeRevertibleAction. Escape, deselection and Delete cancel the move by
 * restoring the initial pose, and Delete then sells the item. While a box is held, hovering
 * outlines a container that can take it.
 */
using System;
using BigAmbitions.Items;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BigAmbitions.InteriorDesigner.Tools {
    public class HandTool : IInteriorDesignerTool {
        /// <summary>
        /// Seven pixels squared, so that it can be compared with squared mouse distances;
        /// DuplicateTool uses the same value.
        /// </summary>
        public const float DistanceSqrInPixelsToConsiderButtonIsBeingHeld = 7 * 7;

        /// <summary>
        /// When set, it maps the finished HandRevertibleAction into the action that is returned;
        /// each use clears it, so it applies to one move only.
        /// </summary>
        public Func<HandRevertibleAction, IRevertibleAction> alternativeRevertibleAction;

        public Func<bool> canPlaceItem;
        public Action<int> destroyItem;
        public Func<int, (int, AttachmentPoint)> getAttachmentPointOfItemAtIndex;
        public Func<(int, AttachmentPoint)> getAttachmentPointOfItemBeingMoved;
        public Func<int, CargoInstance> getCargoInstanceFromBox;
        public Func<int, bool, bool> hasCapacity;
        public Action hideItemWarnings;

        public Func<int, bool> isItemBox;
        public Func<int, IRevertibleAction> sellItem;
        public Action<int, bool, bool> setOutline;
        public Action showItemWarnings;

        public Action stopItemPlacement;

        public Func<int, bool> tryToStartItemPlacement;

        public Action<bool> setPlacementAltBehavior;

        /// <summary>
        /// -1 means no hover outline is shown. The index and the vehicle flag are compared
        /// together, because the same index may name either an item or a vehicle.
        /// </summary>
        private int _lastHoverOutlineIndex = -1;
        private bool _lastHoverOutlineIsVehicle;

        // Before
        private int _initialParentItemIndex;
        private AttachmentPoint _initialAttachmentPoint;

        /// <summary>
        /// Captured when placement starts. This pose restores the item on cancel and forms the old
        /// side of the returned action; a zero position marks an item that was being created.
        /// </summary>
        private Vector3 _initialPosition;
        private SerializableQuaternion _initialRotation;
        private float _initialYRotation;

        /// <summary>
        /// Cancel callback from SelectItem. It is invoked at most once on cancel and cleared
        /// without being invoked when a move finishes.
        /// </summary>
        private Action _onCancelPlacement;
        /// <summary>
        /// -1 means nothing is held.
        /// </summary>
        private int _selectedIndex = -1;

        private Vector2 _mousePositionWhenStartedClick;
        /// <summary>
        /// Non-null while placement is in progress; ProcessPerform uses it to choose between
        /// finishing and starting a move.
        /// </summary>
        private Transform _selectedItemTransform;

        // After
        private int _newParentItemIndex;
        private AttachmentPoint _newAttachmentPoint;

        private Vector3 _newPosition;
        private SerializableQuaternion _newRotation;
        private float _newYRotation;

        public ToolInputAction OnLeftClickFinish() {
            return ToolInputAction.Perform;
        }

        public ToolInputAction OnRightClickFinish() {
            return ToolInputAction.Interact;
        }

        public ToolInputAction OnRightClickStart() {
            return ToolInputAction.Cache;
        }

        public ToolInputAction OnHover() {
            return ToolInputAction.Hover;
        }

        public ToolInputAction OnDelete() {
            return ToolInputAction.Delete;
        }

        public IRevertibleAction ProcessAction(ToolInputAction action) {
            if (action == ToolInputAction.Cache) {
                _mousePositionWhenStartedClick = Input.mousePosition;
                return null;
            }

            // Hover falls through the remaining checks, none of which match, and ends at return
            // null.
            if (action == ToolInputAction.Hover) HandleHover();

            if (action == ToolInputAction.Perform) {
                IRevertibleAction rev = ProcessPerform();

                if (rev != null) ResetHoverOutline();

                return rev;
            }

            // Interact can only start a move, because startOnly makes ProcessPerform return null
            // while an item is held.
            if (action == ToolInputAction.Interact && ShouldTriggerInteract()) {
                IRevertibleAction rev = ProcessPerform(true);
                if (rev != null) ResetHoverOutline();

                return rev;
            }

            if (action == ToolInputAction.Delete) {
                if (_selectedIndex == -1) return null;

                // The index is copied first because CancelItemPlacement resets _selectedIndex to
                // -1. The item animates back to its initial pose and the cancel callback runs
                // before the sale.
                int indexToDelete = _selectedIndex;
                CancelItemPlacement(true);

                IRevertibleAction rev = sellItem(indexToDelete);
                if (rev != null) ResetHoverOutline();

                return rev;
            }


            return null;
        }

        /// <summary>
        /// Returns true only when a held item was cancelled, telling the caller that Escape was
        /// consumed.
        /// </summary>
        public bool HandleEsc() {
            if (_selectedIndex == -1) return false;

            OnToolDeselected();
            return true;
        }

        public void OnToolSelected(object obj = null) {
            // With no follow-up tool pending, a mapping left from an earlier hand-off is dropped
            // so that it is not applied to an ordinary move.
            if (IInteriorDesignerTool.toolToOpenAfterUsage == ToolName.None) alternativeRevertibleAction = null;

            showItemWarnings?.Invoke();

            IInteriorDesignerTool.showOverlays?.Invoke();
            setPlacementAltBehavior(true);
        }

        public void OnToolDeselected() {
            IInteriorDesignerTool.hideOverlays?.Invoke();
            ResetHoverOutline();

            setPlacementAltBehavior(false);

            // With nothing held, deselection only hides overlays, clears the hover outline and
            // turns the alt behaviour off.
            if (_selectedIndex == -1) return;

            stopItemPlacement();

            if (_initialPosition == Vector3.zero) // Was being created when started
                destroyItem?.Invoke(_selectedIndex);
            else
                IInteriorDesignerTool.setPositionRotationAndAttachment(_selectedIndex, _initialPosition,
                    _initialRotation, _initialYRotation, _initialParentItemIndex, _initialAttachmentPoint);

            // The callback is copied and the field cleared before invoking it, so it runs once
            // even if it re-enters this tool.
            Action callback = _onCancelPlacement;
            _onCancelPlacement = null;
            callback?.Invoke();

            hideItemWarnings?.Invoke();

            _selectedIndex = -1;
            _selectedItemTransform = null;
        }

        /// <summary>
        /// External entry for moving a given item with a cancel callback. If the item has no
        /// transform or placement is refused, the callback fires at once and the selection is
        /// cleared.
        /// </summary>
        public void SelectItem(int itemIndex, Action onCancelPlacement) {
            _onCancelPlacement = onCancelPlacement;

            _selectedIndex = itemIndex;
            _selectedItemTransform = IInteriorDesignerTool.getItemTransformAtIndex(_selectedIndex);

            if (_selectedItemTransform == null) {
                Action callback = _onCancelPlacement;
                _onCancelPlacement = null;
                _selectedIndex = -1;
                callback?.Invoke();
                return;
            }

            (int parentIndex, AttachmentPoint attachmentPoint) = getAttachmentPointOfItemAtIndex(_selectedIndex);

            _initialParentItemIndex = parentIndex;
            _initialAttachmentPoint = attachmentPoint;

            // Placement refused: selection and initial attachment are reset before the callback,
            // and the earlier initial pose fields are left unchanged.
            if (!tryToStartItemPlacement(itemIndex)) {
                Action callback = _onCancelPlacement;
                _onCancelPlacement = null;

                _selectedIndex = -1;
                _selectedItemTransform = null;
                _initialParentItemIndex = -1;
                _initialAttachmentPoint = null;

                callback?.Invoke();
                return;
            }

            // The pose is read only after placement has started successfully.
            _initialPosition = _selectedItemTransform.position;
            _initialRotation = _selectedItemTransform.rotation;
            _initialYRotation = _selectedItemTransform.eulerAngles.y;
        }

        private IRevertibleAction ProcessPerform(bool startOnly = false) {
            // Try to finish placing item in place
            if (_selectedItemTransform != null) {
                // A held item is never dropped by Interact; only Perform finishes a move.
                if (startOnly) return null;

                // Package mode takes priority, so a box over a container with capacity is stored
                // rather than placed.
                if (TryUsePackageMode(out IRevertibleAction packageRevAction)) {
                    return packageRevAction;
                }

                // When placement is not allowed, the item stays held and nothing is returned, so
                // the player can try another spot.
                if (!canPlaceItem()) return null;

                _newPosition = _selectedItemTransform.position;
                _newRotation = _selectedItemTransform.rotation;
                _newYRotation = _selectedItemTransform.eulerAngles.y;

                (int parentIndex, AttachmentPoint attachmentPoint) = getAttachmentPointOfItemBeingMoved();
                _newParentItemIndex = parentIndex;
                _newAttachmentPoint = attachmentPoint;

                // The index is kept before the selection is cleared and placement stopped, because
                // the action below still needs it.
                int finishedIndex = _selectedIndex;

                _selectedIndex = -1;
                _selectedItemTransform = null;
                stopItemPlacement();

                IRevertibleAction revAction = new HandRevertibleAction(finishedIndex,
                    _initialPosition, _initialRotation, _initialYRotation,
                    _initialParentItemIndex, _initialAttachmentPoint, _newPosition, _newRotation, _newYRotation,
                    _newParentItemIndex,
                    _newAttachmentPoint);

                if (alternativeRevertibleAction == null) {
                    // With a follow-up tool pending, an item dropped with the same exact position
                    // and approximately the same rotation is treated as not moved; yaw is not
                    // compared. For example, after DuplicateTool hands an item over, dropping it
                    // unmoved restores the pose, runs the cancel callback, reopens the follow-up
                    // tool and returns nothing.
                    if (IInteriorDesignerTool.toolToOpenAfterUsage != ToolName.None &&
                        _newPosition == _initialPosition &&
                        Mathf.Approximately(_newRotation.x, _initialRotation.x) &&
                        Mathf.Approximately(_newRotation.w, _initialRotation.w) &&
                        Mathf.Approximately(_newRotation.y, _initialRotation.y) &&
                        Mathf.Approximately(_newRotation.z, _initialRotation.z)
                       ) {
                        // This should only happen when the tool is opened by design config menu change. It should not happen when
                        // the tool is selected and the player decides to do it.

                        // Revert position
                        IInteriorDesignerTool.setPositionRotationAndAttachment(finishedIndex,
                            _initialPosition, _initialRotation, _initialYRotation,
                            _initialParentItemIndex, _initialAttachmentPoint);

                        Action callback = _onCancelPlacement;
                        _onCancelPlacement = null;
                        callback?.Invoke();

                        IInteriorDesignerTool.openTool(IInteriorDesignerTool.toolToOpenAfterUsage,
                            IInteriorDesignerTool.toolToOpenAfterUsageArguments);

                        return null;
                    }

                    // The move is done, so there is nothing left to cancel.
                    _onCancelPlacement = null;
                    return revAction;
                }

                // Build alternative revertible actions

                revAction = alternativeRevertibleAction((HandRevertibleAction)revAction);
                alternativeRevertibleAction = null;
                _onCancelPlacement = null;

                return revAction;
            }

            // Try to start moving an item
            _selectedIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
            if (_selectedIndex < 0) return null;

            _selectedItemTransform = IInteriorDesignerTool.getItemTransformAtIndex(_selectedIndex);
            if (_selectedItemTransform == null) {
                _selectedIndex = -1;
                return null;
            }

            (int startParentIndex, AttachmentPoint startAttachmentPoint) =
                getAttachmentPointOfItemAtIndex(_selectedIndex);

            _initialParentItemIndex = startParentIndex;
            _initialAttachmentPoint = startAttachmentPoint;

            // If placement is refused, the selection and initial attachment are cleared and
            // nothing is returned.
            if (!tryToStartItemPlacement(_selectedIndex)) {
                _selectedIndex = -1;
                _selectedItemTransform = null;
                _initialParentItemIndex = -1;
                _initialAttachmentPoint = null;
                return null;
            }

            _initialPosition = _selectedItemTransform.position;
            _initialRotation = _selectedItemTransform.rotation;
            _initialYRotation = _selectedItemTransform.eulerAngles.y;

            // Starting a move never yields an action; only finishing one does.
            return null;
        }

        private bool ShouldTriggerInteract() {
            if (EventSystem.current.IsPointerOverGameObject()) return false;

            return Vector2.SqrMagnitude(_mousePositionWhenStartedClick - ((Vector2)Input.mousePosition)) <=
                   DistanceSqrInPixelsToConsiderButtonIsBeingHeld;
        }

        /// <summary>
        /// Returns false with no state change unless the held item is a box, a container is found
        /// (an item first, then a vehicle), the container has capacity, and the box yields a cargo
        /// instance. On success it ends placement without animation or cancel callback.
        /// </summary>
        private bool TryUsePackageMode(out IRevertibleAction revertibleAction) {
            revertibleAction = null;

            if (!isItemBox(_selectedIndex)) return false;

            int containerIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
            bool isVehicleContainer = false;
            if (containerIndex == -1) {
                containerIndex = IInteriorDesignerTool.getSelectedVehicleControllerIndex();
                if (containerIndex == -1) return false;

                isVehicleContainer = true;
            }

            if (!hasCapacity(containerIndex, isVehicleContainer)) return false;

            CargoInstance cargoInstance = getCargoInstanceFromBox(_selectedIndex);
            if (cargoInstance == null) return false;

            var packageMoveAction = new PackageMoveRevertibleAction(_selectedIndex, 0, false, cargoInstance,
                containerIndex, isVehicleContainer, true);

            // With a pending mapping, a hand move with parent -1 and no attachment is mapped. The
            // mapped action is combined with the package move, mapped action first; if the mapping
            // returns null, only the package move is used.
            if (alternativeRevertibleAction != null) {
                Vector3 position = _selectedItemTransform.position;
                Quaternion quaternionRotation = _selectedItemTransform.rotation;
                float yRotation = _selectedItemTransform.eulerAngles.y;
                var handRevAction = new HandRevertibleAction(_selectedIndex,
                    _initialPosition, _initialRotation, _initialYRotation,
                    _initialParentItemIndex, _initialAttachmentPoint, position, quaternionRotation, yRotation,
                    -1, null);

                IRevertibleAction altRevertibleAction = alternativeRevertibleAction(handRevAction);
                alternativeRevertibleAction = null;

                // This must come after the package action is built, because it resets
                // _selectedIndex, which that action already used.
                CancelItemPlacement(false, false);

                revertibleAction = altRevertibleAction != null
                    ? new CompositeRevertibleAction(altRevertibleAction, packageMoveAction)
                    : packageMoveAction;

                return true;
            }

            revertibleAction = packageMoveAction;

            CancelItemPlacement(false, false);

            return true;
        }

        /// <summary>
        /// Puts the item back at its initial pose, with or without animation, then clears the
        /// selection and callback. It reads _selectedIndex, so callers copy the index before
        /// calling it if they still need it.
        /// </summary>
        private void CancelItemPlacement(bool animate, bool invokeCancelCallback = true) {
            ResetHoverOutline();

            stopItemPlacement();

            if (animate)
                IInteriorDesignerTool.setPositionRotationAndAttachment(_selectedIndex,
                    _initialPosition, _initialRotation, _initialYRotation,
                    _initialParentItemIndex, _initialAttachmentPoint);
            else
                IInteriorDesignerTool.setPositionRotationAndAttachmentWithoutAnimation(_selectedIndex,
                    _initialPosition, _initialRotation, _initialYRotation,
                    _initialParentItemIndex, _initialAttachmentPoint);

            // The callback is invoked only when asked for, but it is always cleared.
            if (invokeCancelCallback) _onCancelPlacement?.Invoke();

            _onCancelPlacement = null;
            _selectedItemTransform = null;
            _selectedIndex = -1;
        }

        /// <summary>
        /// Outlines the container under the cursor only while a box is held and the container has
        /// capacity; in every other case any outline is removed.
        /// </summary>
        private void HandleHover() {
            if (_selectedIndex == -1 || !isItemBox(_selectedIndex)) {
                ResetHoverOutline();
                return;
            }

            int containerIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
            bool isVehicleContainer = false;
            if (containerIndex == -1) {
                containerIndex = IInteriorDesignerTool.getSelectedVehicleControllerIndex();
                if (containerIndex == -1) {
                    ResetHoverOutline();
                    return;
                }

                isVehicleContainer = true;
            }

            if (!hasCapacity(containerIndex, isVehicleContainer)) {
                ResetHoverOutline();
                return;
            }

            // The same container as last time keeps its current outline, so setOutline is not
            // called again on every hover.
            if (containerIndex == _lastHoverOutlineIndex && isVehicleContainer == _lastHoverOutlineIsVehicle) return;

            ResetHoverOutline();

            setOutline?.Invoke(containerIndex, isVehicleContainer, true);
            _lastHoverOutlineIndex = containerIndex;
            _lastHoverOutlineIsVehicle = isVehicleContainer;
        }

        /// <summary>
        /// Turns off the last outline, if any, and marks that none is shown.
        /// </summary>
        private void ResetHoverOutline() {
            if (_lastHoverOutlineIndex == -1) return;

            setOutline?.Invoke(_lastHoverOutlineIndex, _lastHoverOutlineIsVehicle, false);
            _lastHoverOutlineIndex = -1;
            _lastHoverOutlineIsVehicle = false;
        }
    }
}
