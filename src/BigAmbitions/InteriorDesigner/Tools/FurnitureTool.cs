/*
 * Turns a short click on an item into a hand-tool move. Either button's press makes ProcessAction
 * store the mouse position, and the release hands the item under the cursor to
 * moveItemWithHandTool. This happens only when the pointer stayed within the hand tool's hold
 * threshold, is not over UI, and no placement is running.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BigAmbitions.InteriorDesigner.Tools {
    /// <summary>
    /// Opens the hand tool on the selected item when a click stays within the hold threshold and no
    /// placement is already running.
    /// </summary>
    public class FurnitureTool : IInteriorDesignerTool {
        public Action<int> moveItemWithHandTool;
        /// <summary>
        /// Called without a null check whenever a release passes the distance test, so it must be
        /// assigned before then.
        /// </summary>
        public Func<bool> isInPlacementMode;

        private Vector2 _mousePositionWhenStartedClick;

        public ToolInputAction OnRightClickStart() {
            // Either press caches the mouse position; either button's release then counts as a
            // perform.
            return ToolInputAction.Cache;
        }

        public ToolInputAction OnLeftClickStart() {
            return ToolInputAction.Cache;
        }

        public ToolInputAction OnRightClickFinish() {
            return ToolInputAction.Perform;
        }

        public ToolInputAction OnLeftClickFinish() {
            return ToolInputAction.Perform;
        }

        public IRevertibleAction ProcessAction(ToolInputAction action) {
            if (action == ToolInputAction.Cache) {
                _mousePositionWhenStartedClick = Input.mousePosition;
            } else if (action == ToolInputAction.Perform && ShouldTriggerHandTool() && !isInPlacementMode()) {
                int itemIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
                // -1 means no item is under the cursor, so nothing is moved.
                if (itemIndex == -1) return null;

                moveItemWithHandTool?.Invoke(itemIndex);
            }

            return null;
        }


        public void OnToolSelected(object obj = null) {
            IInteriorDesignerTool.showOverlays?.Invoke();
        }

        public void OnToolDeselected() {
            IInteriorDesignerTool.hideOverlays?.Invoke();
        }

        private bool ShouldTriggerHandTool() {
            if (EventSystem.current.IsPointerOverGameObject()) return false;

            // A press at (100,100) released at (104,105) gives 16+25=41, which is within 49 and
            // counts as a click.
            return Vector2.SqrMagnitude(_mousePositionWhenStartedClick - ((Vector2)Input.mousePosition)) <=
                   HandTool.DistanceSqrInPixelsToConsiderButtonIsBeingHeld;
        }
    }
}
