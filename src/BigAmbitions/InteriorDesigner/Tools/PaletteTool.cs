/*
 * Opens a color overlay for the selected item on left click and turns a chosen color set into an
 * undoable action. ProcessAction reacts only to Perform and always returns null; the chosen colors
 * come back through the static OnColorChosen, which submits a ColoringRevertibleAction through
 * executeActionThroughCode. _isColorOverlayOpen tracks the overlay so Escape can close it and
 * mouse movement stays blocked while it is open.
 */
using System;
using System.Collections.Generic;
using BigAmbitions.Items;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class PaletteTool : IInteriorDesignerTool
    {
        public Action<int> openColorOverlay;
        public Action closeColorOverlay;
        public Func<int, bool> hasColorOptions;

        private bool _isColorOverlayOpen;

        public ToolInputAction OnLeftClickFinish() => ToolInputAction.Perform;

        public IRevertibleAction ProcessAction(ToolInputAction action)
        {
            if (action == ToolInputAction.Perform)
            {
                var itemCustomizerIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
                if (itemCustomizerIndex < 0)
                {
                    // With no item selected, a click in the world closes the overlay, while a
                    // click on the UI, such as on the overlay itself, leaves it open.
                    if (!IInteriorDesignerTool.hitUi())
                    {
                        closeColorOverlay?.Invoke();
                        _isColorOverlayOpen = false;
                    }
                    return null;
                }

                // An unset hasColorOptions counts as no color options.
                if (hasColorOptions?.Invoke(itemCustomizerIndex) != true)
                {
                    // This call has no null check, so showErrorNotification must be set.
                    IInteriorDesignerTool.showErrorNotification.Invoke("itemcustomizer_no_colors_options");
                    closeColorOverlay?.Invoke();
                    _isColorOverlayOpen = false;
                    return null;
                }

                openColorOverlay?.Invoke(itemCustomizerIndex);
                _isColorOverlayOpen = true;
            }

            return null;
        }

        public void OnToolSelected(object obj = null)
        {
            return;
        }

        public void OnToolDeselected()
        {
            closeColorOverlay?.Invoke();
            _isColorOverlayOpen = false;
        }

        public bool HandleEsc()
        {
            if (!_isColorOverlayOpen)
            {
                return false;
            }

            closeColorOverlay?.Invoke();
            _isColorOverlayOpen = false;
            return true;
        }

        public static void OnColorChosen(int itemIndex, List<CustomizableColor> colors)
        {
            IInteriorDesignerTool.executeActionThroughCode.Invoke(new ColoringRevertibleAction(itemIndex, colors));
        }

        public bool BlockMouseMoveInput()
        {
            return _isColorOverlayOpen;
        }
    }
}
