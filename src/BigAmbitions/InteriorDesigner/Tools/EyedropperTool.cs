/*
 * Copies custom colors from one item and pastes them onto others; clicking a wall or floor instead
 * hands off to the Wall or Floor tool. A left click outside paste mode copies: the item's colors
 * are stored in _selectedColors in channel order, shown in the overlay, and paste mode turns on.
 * In paste mode, a left click, or a hover while the button is held, builds a
 * ColoringRevertibleAction for the selected item. Leaving paste mode or deselecting the tool
 * clears the stored colors and the overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class EyedropperTool : IInteriorDesignerTool
    {
        public Func<int, CustomColorChannel, Color> getOriginalColor;
        public Func<int, List<CustomColor>> getSelectedColor;
        public Func<int, CustomColorChannel> getSupportedChannels;
        public Func<bool> isHoldingPerform;
        public Action<bool> onPasteModeChange;
        public Action resetCursor;
        public Action<List<CustomColor>> setEyedropperColorOverlay;

        public static Action onToolStart;
        public static Action onToolStop;

        private bool _isPasting;

        private List<CustomColor> _selectedColors = new List<CustomColor>();

        public ToolInputAction OnLeftClickFinish() => ToolInputAction.Perform;
        public ToolInputAction OnRightClickFinish() => ToolInputAction.Interact;
        public ToolInputAction OnHover() => ToolInputAction.Hover;

        public IRevertibleAction ProcessAction(ToolInputAction action)
        {
            // Right click does nothing, and input over the UI is ignored so it neither copies nor
            // pastes.
            if (action == ToolInputAction.Interact)
            {
                return null;
            }

            if (IInteriorDesignerTool.hitUi())
            {
                return null;
            }

            if (_isPasting)
            {
                // A hover with the button held also pastes, so dragging across items paints them.
                // Repeated hovers over an item that already matches get null from HandlePaste. If
                // isHoldingPerform is unset, the button counts as not held.
                if ((action == ToolInputAction.Hover && (isHoldingPerform?.Invoke() ?? false)) ||
                    action == ToolInputAction.Perform)
                {
                    return HandlePaste();
                }
            }

            // Perform only reaches this point when not pasting, because paste mode returns above.
            if (action == ToolInputAction.Perform)
            {
                HandleCopy();
            }

            return null;
        }

        public void OnToolSelected(object obj = null)
        {
            SetPasteMode(false);
            onToolStart?.Invoke();
        }

        public void OnToolDeselected()
        {
            resetCursor?.Invoke();
            _selectedColors.Clear();
            setEyedropperColorOverlay?.Invoke(null);
            onToolStop?.Invoke();
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticData()
        {
            onToolStart = null;
            onToolStop = null;
        }

        public bool HandleEsc()
        {
            // Escape is consumed only to leave paste mode; otherwise it is left unhandled.
            if (!_isPasting)
            {
                return false;
            }

            SetPasteMode(false);
            return true;
        }

        public bool BlockMouseMoveInput()
        {
            return _isPasting;
        }

        private void SetPasteMode(bool pasteMode)
        {
            _isPasting = pasteMode;
            if (!pasteMode)
            {
                _selectedColors.Clear();
                setEyedropperColorOverlay?.Invoke(null);
            }

            // Listeners are told of every call, even when the mode does not change.
            onPasteModeChange?.Invoke(pasteMode);
        }

        private void HandleCopy()
        {
            // A selected item takes priority over a click target, and walls are tested before
            // floors.
            var itemCustomizerIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();

            if (itemCustomizerIndex >= 0)
            {
                HandleItemCopy(itemCustomizerIndex);
                return;
            }

            // An unset hook yields (null, -1), which fails the check below. A wall hit passes its
            // UUID and index to the Wall tool instead of copying anything.
            var (wallsUuid, wallIndex) = IInteriorDesignerTool.getInteriorElementClicked?.Invoke(Helpers.LayerHelper.wallsLayerMask) ?? (null, -1);
            if (!string.IsNullOrWhiteSpace(wallsUuid) && wallIndex >= 0)
            {
                IInteriorDesignerTool.openTool?.Invoke(ToolName.Wall, (wallsUuid, wallIndex));
                return;
            }

            var (floorsUuid, floorIndex) =
                IInteriorDesignerTool.getInteriorElementClicked?.Invoke(Helpers.LayerHelper.groundLayerMask) ?? (null, -1);
            if (!string.IsNullOrWhiteSpace(floorsUuid) && floorIndex >= 0)
            {
                IInteriorDesignerTool.openTool?.Invoke(ToolName.Floor, (floorsUuid, floorIndex));
            }
        }

        private IRevertibleAction HandlePaste()
        {
            var itemCustomizerIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
            if (itemCustomizerIndex < 0)
            {
                return null;
            }

            var customizableColors = new List<CustomizableColor>();
            var customColors = getSelectedColor(itemCustomizerIndex).OrderBy(x => x.channel).ToList();
            var supportedChannels = getSupportedChannels(itemCustomizerIndex);
            var selectedColorsIndex = 0;
            var hasChanges = false;
            // Copied colors are matched to the target's supported channels by position, not by
            // channel. Enum.GetValues yields channels in ascending value order, and each supported
            // channel takes the next copied color. Example: with copied colors on channels valued
            // 1 and 4 and a target supporting 2 and 4, channel 2 gets the first color and channel
            // 4 the second.
            foreach (CustomColorChannel channel in Enum.GetValues(typeof(CustomColorChannel)))
            {
                if (!supportedChannels.HasFlag(channel))
                {
                    continue;
                }

                // Supported channels beyond the number of copied colors keep their current colors.
                if (selectedColorsIndex >= _selectedColors.Count)
                {
                    break;
                }

                var selectedColor = _selectedColors[selectedColorsIndex];
                var currentColor = customColors.FirstOrDefault(x => x.channel == channel);
                // A channel that already holds the copied color still uses up that color but adds
                // no entry.
                if (currentColor != null && currentColor.color.color == selectedColor.color.color)
                {
                    selectedColorsIndex++;
                    continue;
                }

                hasChanges = true;
                var customizableColor = new CustomizableColor
                {
                    channel = channel,
                    newColor = selectedColor.color,
                    initialColor = currentColor?.color ?? Color.clear
                };

                // For a channel with no custom color yet, the item's original color is recorded as
                // well, falling back to clear.
                if (currentColor == null)
                {
                    customizableColor.originalColor =
                        getOriginalColor?.Invoke(itemCustomizerIndex, channel) ?? Color.clear;
                }

                customizableColors.Add(customizableColor);
                selectedColorsIndex++;
            }

            // Nothing differs, so no action is returned.
            if (!hasChanges)
            {
                return null;
            }

            // Custom colors on channels that were not pasted are added unchanged, with newColor
            // equal to initialColor, so the action carries the item's full color set.
            foreach (var color in customColors)
            {
                if (!customizableColors.Any(x => x.channel == color.channel))
                {
                    var customizableColor = new CustomizableColor
                    {
                        channel = color.channel,
                        newColor = color.color,
                        initialColor = color.color
                    };

                    customizableColors.Add(customizableColor);
                }
            }

            return new ColoringRevertibleAction(itemCustomizerIndex, customizableColors);
        }

        private void HandleItemCopy(int itemIndex)
        {
            _selectedColors.Clear();
            _selectedColors.AddRange(getSelectedColor(itemIndex).OrderByDescending(x => x.channel).ToList());
            // An item without custom colors shows an error, and paste mode stays off.
            if (_selectedColors.Count == 0)
            {
                IInteriorDesignerTool.showErrorNotification?.Invoke("interior_designer_no_custom_colors");
                return;
            }
            
            // The final order is ascending by channel, which the positional pairing in HandlePaste
            // follows.
            _selectedColors = _selectedColors.OrderBy(x => x.channel).ToList();
            setEyedropperColorOverlay?.Invoke(_selectedColors);
            SetPasteMode(true);
        }
    }
}
