/*
 * Input handling for the queue tool, ignoring every click that hits UI. A left-click release on an
 * item closes the queue overlay and reopens it for that item when it has a queue and is not
 * already being edited, and shows an error when it has none. A left-click on empty space and any
 * right-click release are forwarded to the overlay's click callbacks. OnQueueChanged wraps an
 * anchor edit in a QueueRevertibleAction and hands it to executeActionThroughCode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class QueueTool : IInteriorDesignerTool
    {
        public Action closeQueueOverlay;
        public Action interactQueueClick;
        public Func<bool> isOverlayOpen;
        public Func<int, bool> itemHasQueue;
        public Func<int> getEditingItemIndex;
        public Action<int> openQueueOverlay;
        public Action performQueueClick;

        public ToolInputAction OnLeftClickFinish()
        {
            return ToolInputAction.Perform;
        }

        public ToolInputAction OnRightClickFinish()
        {
            return ToolInputAction.Interact;
        }

        public IRevertibleAction ProcessAction(ToolInputAction action)
        {
            // Checked before the action kind, so hitUi must be assigned and blocks both click
            // types.
            if (IInteriorDesignerTool.hitUi())
            {
                return null;
            }

            if (action == ToolInputAction.Perform)
            {
                int itemControllerIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
                if (itemControllerIndex < 0)
                {
                    this.PerformWithoutItem();
                    return null;
                }

                this.PerformWithItem(itemControllerIndex);
            }

            if (action == ToolInputAction.Interact)
            {
                interactQueueClick?.Invoke();
            }

            return null;
        }

        private void PerformWithoutItem()
        {
            this.performQueueClick?.Invoke();
        }

        private void PerformWithItem(int index)
        {
            this.closeQueueOverlay?.Invoke();

            bool hasQueue = itemHasQueue(index);
            // Clicking the item already being edited closes the overlay without reopening it.
            if (!hasQueue || getEditingItemIndex() == index)
            {
                if (!hasQueue)
                {
                    IInteriorDesignerTool.showErrorNotification("interior_designer_queue_item_has_no_queue");
                }

                return;
            }

            this.openQueueOverlay?.Invoke(index);
        }

        public void OnToolSelected(object obj = null)
        {
        }

        public void OnToolDeselected()
        {
            this.closeQueueOverlay?.Invoke();
        }

        public bool HandleEsc()
        {
            // Comparing with false means a missing hook still lets Esc close the overlay and
            // return true, unlike the producer tool.
            if (this.isOverlayOpen?.Invoke() == false)
            {
                return false;
            }

            this.closeQueueOverlay?.Invoke();
            return true;
        }

        public bool BlockMouseMoveInput()
        {
            return this.isOverlayOpen?.Invoke() ?? false;
        }

        public static void OnQueueChanged(int itemIndex, List<Vector3> oldCustomAnchorPositions,
            List<Vector3> newCustomAnchorPositions)
        {
            // The old and new lists are copied inside the action, so callers may reuse them
            // afterwards.
            IInteriorDesignerTool.executeActionThroughCode(new QueueRevertibleAction(itemIndex, oldCustomAnchorPositions, newCustomAnchorPositions));
        }
    }
}
