/*
 * Input handling for the package tool. Pressing the right button caches the mouse position. On
 * release, if the pointer stayed within the hand tool's hold threshold, is not over UI and
 * placement mode is off, the clicked box is moved with the hand tool or the clicked packable item
 * is packed. A left-click release opens the package overlay for a clicked cargo holder, otherwise
 * for a clicked vehicle, otherwise closes it. Every path returns null, so the callbacks do the
 * work and this tool yields no undoable action itself. Selecting it with a context object can open
 * the overlay directly.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class PackageTool : IInteriorDesignerTool
    {
        public Action closePackageOverlay;
        public Action<int> moveItemWithHandTool;
        public Action<int> packItem;
        public Action<int, bool> openPackageOverlay;
        
        public Func<bool> isInPlacementMode;
        public Func<int, bool> isCargoHolder;
        public Func<int, bool> canBePacked;
        public Func<int, bool> isBox;
        public Func<int, bool, bool> hasCargoInstances;
        
        /// <summary>
        /// Written on right-button press by the Cache action and compared on release to tell a
        /// click from a drag.
        /// </summary>
        private Vector2 _mousePositionWhenStartedClick;
            
        public ToolInputAction OnRightClickStart()
        {
            return ToolInputAction.Cache;
        }

        public ToolInputAction OnRightClickFinish()
        {
            return ToolInputAction.Interact;
        }

        public ToolInputAction OnLeftClickFinish()
        {
            return ToolInputAction.Perform;
        }

        public IRevertibleAction ProcessAction(ToolInputAction action)
        {
            if (action == ToolInputAction.Cache)
            {
                _mousePositionWhenStartedClick = Input.mousePosition;
                return null;
            }

            // ShouldTriggerInteract is evaluated first, and isInPlacementMode is called directly,
            // so it must be assigned.
            if (action == ToolInputAction.Interact && this.ShouldTriggerInteract() && !isInPlacementMode())
            {
                int clickedItemControllerIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
                if (clickedItemControllerIndex == -1)
                {
                    return null;
                }

                // Boxes are checked before canBePacked, so a box is picked up and moved rather
                // than packed.
                if (isBox(clickedItemControllerIndex))
                {
                    moveItemWithHandTool?.Invoke(clickedItemControllerIndex);
                    return null;
                }

                if (!canBePacked(clickedItemControllerIndex))
                {
                    return null;
                }

                packItem?.Invoke(clickedItemControllerIndex);

                return null;
            }

            if (action == ToolInputAction.Perform)
            {
                // Unlike the queue and producer tools, this checks hitUi for null before calling
                // it.
                if (IInteriorDesignerTool.hitUi != null && IInteriorDesignerTool.hitUi())
                {
                    return null;
                }

                int itemControllerIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
                if (itemControllerIndex != -1)
                {
                    // Comparing with true means an unassigned hook or a non-holder falls through
                    // to the vehicle check.
                    if (isCargoHolder?.Invoke(itemControllerIndex) == true)
                    {
                        openPackageOverlay?.Invoke(itemControllerIndex, false);
                        return null;
                    }
                }
                
                // A vehicle is considered only when no cargo-holder item was clicked, and with
                // neither selected the overlay closes.
                int vehicleControllerIndex = IInteriorDesignerTool.getSelectedVehicleControllerIndex();
                if (vehicleControllerIndex != -1)
                {
                    openPackageOverlay?.Invoke(vehicleControllerIndex, true);
                }
                else
                {
                    closePackageOverlay?.Invoke();
                }
            }

            return null;
        }

        public void OnToolSelected(object obj = null)
        {
            if (obj == null)
            {
                return;
            }

            Type type = obj.GetType();
            // Reads public properties by name through reflection. A missing property gives null
            // and falls back to -1 and false, which are still passed to hasCargoInstances.
            int itemControllerIndex = (int)(type.GetProperty("_currentClickedIndex")?.GetValue(obj) ?? -1);
            bool isVehicle = (bool)(type.GetProperty("_isVehicle")?.GetValue(obj) ?? false);
            
            // Called without a null check, so the hook must be assigned whenever a context object
            // is given.
            if (hasCargoInstances(itemControllerIndex, isVehicle))
            {
                openPackageOverlay?.Invoke(itemControllerIndex, isVehicle);
            }
        }

        public void OnToolDeselected()
        {
            closePackageOverlay?.Invoke();
        }

        private bool ShouldTriggerInteract()
        {
            // Any pointer over a UI element blocks the interact, regardless of movement.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return false;
            }

            // Squared pixel distance is compared with a squared threshold, so no square root is
            // needed. For example, moving 3 pixels across and 4 down gives 25.
            float distSqr = (_mousePositionWhenStartedClick - (Vector2)Input.mousePosition).sqrMagnitude;
            return distSqr <= HandTool.DistanceSqrInPixelsToConsiderButtonIsBeingHeld;
        }
    }
}
