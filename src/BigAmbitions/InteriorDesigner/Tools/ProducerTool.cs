/*
 * Left-click handling for the producer tool. The target is the selected item, or
 * IInteriorDesignerTool.overrideItemIndex when that is set, and in that case the UI-hit check is
 * skipped. A target failing showInTool gets an error notification. An error or a missing target
 * closes the producer overlay and shows the shared overlays, while a valid target opens the
 * producer overlay and hides them. Selecting the tool unpauses showcase-shelf autofill and
 * deselecting pauses it. Esc closes an open overlay, and mouse movement is blocked while it is
 * open.
 */
using System;
using BigAmbitions.Items;
using UnityEngine.EventSystems;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class ProducerTool : IInteriorDesignerTool
    {
        private const string NotProducerErrorKey = "interior_designer_producer_not_a_producer";

        public Action closeProducerOverlay;
        public Action<int> openProducerOverlay;
        public Func<int, bool> showInTool;
        public Func<bool> isOverlayOpen;

        public ToolInputAction OnLeftClickFinish()
        {
            return ToolInputAction.Perform;

        }

        public IRevertibleAction ProcessAction(ToolInputAction action)
        {
            // Short-circuiting means hitUi is called only when no override index is set. It is
            // called without a null check.
            if (action != ToolInputAction.Perform ||
                (IInteriorDesignerTool.overrideItemIndex == -1 && IInteriorDesignerTool.hitUi()))
            {
                return null;
            }

            int controllerIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
            if (IInteriorDesignerTool.overrideItemIndex != -1)
            {
                controllerIndex = IInteriorDesignerTool.overrideItemIndex;
            }

            // Only a non-negative index is tested with showInTool. A negative index closes the
            // overlay without an error.
            bool isNotProducer = controllerIndex > -1 && !this.showInTool(controllerIndex);
            if (controllerIndex < 0 || isNotProducer)
            {
                if (isNotProducer)
                {
                    IInteriorDesignerTool.showErrorNotification(ProducerTool.NotProducerErrorKey);
                }

                this.closeProducerOverlay?.Invoke();
                IInteriorDesignerTool.showOverlays?.Invoke();
                return null;
            }

            this.openProducerOverlay?.Invoke(controllerIndex);
            IInteriorDesignerTool.hideOverlays?.Invoke();
            return null;
        }

        public void OnToolSelected(object obj = null)
        {
            IInteriorDesignerTool.showOverlays?.Invoke();
            IInteriorDesignerTool.setAutoFillShowcaseShelvesPause?.Invoke(false);
        }

        public void OnToolDeselected()
        {
            closeProducerOverlay?.Invoke();
            
            IInteriorDesignerTool.hideOverlays?.Invoke();
            IInteriorDesignerTool.setAutoFillShowcaseShelvesPause?.Invoke(true);
        }
        
        public bool HandleEsc()
        {
            // A missing hook counts as closed, so Esc is not consumed and returns false.
            if (this.isOverlayOpen?.Invoke() != true)
            {
                return false;
            }

            this.closeProducerOverlay?.Invoke();
            IInteriorDesignerTool.showOverlays?.Invoke();
            return true;
        }
        
        public bool BlockMouseMoveInput()
        {
            // A missing hook means mouse movement is not blocked.
            return this.isOverlayOpen?.Invoke() ?? false;
        }
    }
}
