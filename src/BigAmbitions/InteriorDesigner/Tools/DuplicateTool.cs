/*
 * Duplicates the selected item on left-click release through the duplicateItem delegate, passing
 * the item index and the shift state. Right-click press caches the mouse position. On release, if
 * the pointer is not over UI and moved no more than 7 pixels, the selected item is handed to the
 * hand tool, with Duplicate set as the tool to reopen afterwards. Every ProcessAction path returns
 * null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BigAmbitions.InteriorDesigner.Tools {
    public class DuplicateTool : IInteriorDesignerTool {
        /// <summary>
        /// Set by the owner: takes the item index and the shift state, and returns true when the
        /// cursor should be reset.
        /// </summary>
        public Func<int, bool, bool> duplicateItem;
        public Func<bool> isHoldingShift;
        public Action resetCursor;
        public Action setDuplicateCursor;

        private Vector2 _mousePositionWhenStartedClick;

        public ToolInputAction OnRightClickStart() {
            return ToolInputAction.Cache;
        }

        public ToolInputAction OnLeftClickFinish() {
            return ToolInputAction.Perform;
        }

        public ToolInputAction OnRightClickFinish() {
            return ToolInputAction.Interact;
        }

        public IRevertibleAction ProcessAction(ToolInputAction action) {
            if (action == ToolInputAction.Cache) {
                _mousePositionWhenStartedClick = Input.mousePosition;
                return null;
            }

            if (action == ToolInputAction.Perform) {
                PerformCopyAction();
                return null;
            }

            if (action == ToolInputAction.Interact && ShouldTriggerHandTool()) {
                int itemIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
                if (itemIndex == -1) return null;

                // HandTool reads this value: when it is not None, the hand tool keeps its
                // alternative action and reopens this tool if the item is dropped unmoved.
                IInteriorDesignerTool.toolToOpenAfterUsage = ToolName.Duplicate;
                IInteriorDesignerTool.moveItemWithHandTool(itemIndex, null, null);
            }

            return null;
        }

        private void PerformCopyAction() {
            int itemIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
            if (itemIndex == -1) return;

            // If duplicateItem is null, the null-conditional call skips evaluating isHoldingShift
            // and the ?? yields false, so the cursor is left as it is.
            if (duplicateItem?.Invoke(itemIndex, isHoldingShift()) ?? false) {
                resetCursor?.Invoke();
            }
        }

        public void OnToolSelected(object obj = null) {
            setDuplicateCursor?.Invoke();

            IInteriorDesignerTool.showOverlays?.Invoke();
        }

        public void OnToolDeselected() {
            resetCursor?.Invoke();
            IInteriorDesignerTool.hideOverlays?.Invoke();
        }

        private bool ShouldTriggerHandTool() {
            if (EventSystem.current.IsPointerOverGameObject()) return false;

            // Squared distances avoid a square root. A press at (100,100) and a release at
            // (104,105) give 16+25=41, which is at most 49 and triggers; a release at (105,105)
            // gives 50 and does not.
            return Vector2.SqrMagnitude(_mousePositionWhenStartedClick - ((Vector2)Input.mousePosition)) <=
                   HandTool.DistanceSqrInPixelsToConsiderButtonIsBeingHeld;
        }
    }
}
