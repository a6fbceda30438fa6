/*
 * Runs the interior designer: Start builds every tool, fills the static hooks they call and wires
 * the tool buttons, and Update turns each frame's input into tool events in a fixed order. A tool
 * answers an input with an optional revertible action, which Execute runs and keeps on the undo
 * and redo stacks. Through the hooks the tools read items by index, raycast from the cursor,
 * change colours and the balance; being static, the hooks make every tool and action share this
 * controller's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.InputSystem;
using BigAmbitions.InteriorDesigner.InteriorElements;
using BigAmbitions.InteriorDesigner.Tools;
using BigAmbitions.Items;
using Helpers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BigAmbitions.InteriorDesigner
{
    /// <summary>
    /// Creates the designer tools, feeds them the player's input, runs the actions they return with
    /// undo and redo, and fills the hooks through which they reach the building, its items and the
    /// money.
    /// </summary>
    public partial class InteriorDesignerController : MonoBehaviour
    {
        public Transform buildingRoot;
        /// <summary>
        /// Changed by actions through TryChangeBalance, which refuses to go below zero, or through
        /// changeBalance, which never checks.
        /// </summary>
        public float balance;
        public bool isBlueprintCreatorMode;
        public bool isDeveloperMode;
        public bool isInWarehouse;
        /// <summary>
        /// The building's items; an item's index here is the index the tools pass around.
        /// </summary>
        public List<ItemController> items = new List<ItemController>();

        /// <summary>
        /// Each button shows selected when its toolName is the current tool.
        /// </summary>
        [SerializeField] private List<ToolButton> toolButtons = new List<ToolButton>();
        /// <summary>
        /// Optional; the code that uses it checks for null.
        /// </summary>
        [SerializeField] private UIHoverAboveObject moneyAmountOverlay;
        [SerializeField] private EyedropperColorOverlay eyedropperColorOverlay;

        /// <summary>
        /// One tool per ToolName except None; a name that was never registered throws on lookup.
        /// </summary>
        private readonly Dictionary<ToolName, Tools.IInteriorDesignerTool> _tools = new Dictionary<ToolName, Tools.IInteriorDesignerTool>();
        /// <summary>
        /// An action moves between the two stacks only when its Undo or Do succeeds, and a new
        /// successful action empties the redo stack.
        /// </summary>
        private readonly Stack<IRevertibleAction> _undoStack = new Stack<IRevertibleAction>();
        private readonly Stack<IRevertibleAction> _redoStack = new Stack<IRevertibleAction>();

        public ToolName CurrentToolName { get; private set; } = ToolName.None;

        /// <summary>
        /// None means no tool is active, and Update then only handles placement, undo and redo.
        /// </summary>
        private Tools.IInteriorDesignerTool CurrentTool => CurrentToolName == ToolName.None ? null : _tools[CurrentToolName];

        public Tools.IInteriorDesignerTool GetTool(ToolName toolName) => _tools[toolName];

        /// <summary>
        /// The element data and camera are set before the tools exist, and the hooks before any
        /// button can select a tool.
        /// </summary>
        private void Start()
        {
            InteriorElementsHelper.UpdateFloorWallNeighbors(buildingRoot);
            InteriorElementTool.StoreOriginalInteriorElementsData();
            PlacementSystem.PlacementSystem.mainCamera = Camera.main;

            CreateTools();
            SetHooks();

            foreach (ToolButton toolButton in toolButtons)
            {
                toolButton.SetUp(toolName => SelectTool(toolName), false);
            }
        }

        private void CreateTools()
        {
            // Walls and floors use the same tool on different layers, painting one element at a
            // time.
            _tools[ToolName.Wall] = CreateInteriorElementTool(LayerHelper.wallsLayerMask, PaintMode.Individual);
            _tools[ToolName.Floor] = CreateInteriorElementTool(LayerHelper.groundLayerMask, PaintMode.Individual);
            _tools[ToolName.Eyedropper] = new EyedropperTool
            {
                getOriginalColor = (index, channel) => items[index].GetItemInstance().ItemCached.originalColors.FirstOrDefault(x => x.channel == channel)?.color ?? Color.clear,
                getSelectedColor = index => items[index].GetItemInstance().customColors,
                getSupportedChannels = index => items[index].GetItemInstance().ItemCached.supportedColorChannels,
                isHoldingPerform = () => Input.GetMouseButton(0),
                setEyedropperColorOverlay = colors => eyedropperColorOverlay?.SetSelectedColors(colors)
            };
            _tools[ToolName.Palette] = new PaletteTool
            {
                hasColorOptions = index => items[index].GetItemInstance().ItemCached.supportedColorChannels != 0
            };
            _tools[ToolName.TimeOfDay] = new TimeOfDayTool();
            _tools[ToolName.SaveBlueprint] = new SaveBlueprintTool();
            CreateItemTools();
        }

        private InteriorElementTool CreateInteriorElementTool(int layerMask, PaintMode paintMode)
        {
            return new InteriorElementTool
            {
                paintMode = paintMode,
                getInteriorElementClicked = () => GetInteriorElementClicked(layerMask),
                onInteriorElementMaterialChanged = () => { },
                isBlueprintCreatorMode = () => isBlueprintCreatorMode
            };
        }

        private void SetHooks()
        {
            // tryChangeBalance refuses any change that would take the balance below zero, while
            // changeBalance always applies: with a balance of 30, a change of -40 is refused by
            // the first and gives -10 with the second.
            IRevertibleAction.tryChangeBalance = TryChangeBalance;
            IRevertibleAction.changeBalance = amount => balance += amount;

            // Errors only go to the Unity log as warnings.
            Tools.IInteriorDesignerTool.showErrorNotification = message => Debug.LogWarning(message);
            Tools.IInteriorDesignerTool.showErrorNotificationWithItem = (message, index) => Debug.LogWarning($"{message} ({items[index].itemName})");
            Tools.IInteriorDesignerTool.executeActionThroughCode = Execute;
            // Opening the chained tool uses it up, as Execute does.
            Tools.IInteriorDesignerTool.openTool = (toolName, argument) =>
            {
                Tools.IInteriorDesignerTool.toolToOpenAfterUsage = ToolName.None;
                Tools.IInteriorDesignerTool.toolToOpenAfterUsageArguments = null;
                SelectTool(toolName, argument);
            };
            Tools.IInteriorDesignerTool.showMoneyAmountOverlay = ShowMoneyAmountOverlay;
            Tools.IInteriorDesignerTool.hideMoneyAmountOverlay = () => moneyAmountOverlay?.gameObject.SetActive(false);
            // True while the pointer is over a UI element; with no EventSystem it is never over
            // the UI.
            Tools.IInteriorDesignerTool.hitUi = () => EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
            Tools.IInteriorDesignerTool.getSelectedItemControllerIndex = GetSelectedItemControllerIndex;
            Tools.IInteriorDesignerTool.getInteriorElementClicked = GetInteriorElementClicked;
            // The only index hook that checks the index, giving null instead of throwing.
            Tools.IInteriorDesignerTool.getItemTransformAtIndex = index => IsItemIndexValid(index) ? items[index].transform : null;
            Tools.IInteriorDesignerTool.isItemIndexValid = IsItemIndexValid;
            // Ignores isChild and animate and only switches the object's active state.
            Tools.IInteriorDesignerTool.hideCreatedItem = (index, hide, isChild, animate) => items[index].gameObject.SetActive(!hide);

            InteriorElementTool.onHoverElement = () => { };
            InteriorElementTool.onUnHoverElement = () => { };
            // Added to, so the walls' own handlers stay.
            InteriorElementTool.onToolStop += () => { };
            InteriorElementTool.selectButtonByPresetId = SelectPreset;
            InteriorElementTool.isInWarehouse = () => isInWarehouse;

            // Doing sets each entry's new colour and undoing sets its initial one, both through
            // SetColors.
            ColoringRevertibleAction.applyColors = (index, colors) => SetColors(index, colors, x => x.newColor);
            ColoringRevertibleAction.undoColors = (index, colors) => SetColors(index, colors, x => x.initialColor);

            SetItemHooks();
        }

        /// <summary>
        /// What the preset buttons do: the painting tools use this preset and colour from now on.
        /// </summary>
        public void SelectPreset(string presetId, int colorIndex)
        {
            InteriorElementTool.selectedPresetId = presetId;
            InteriorElementTool.selectedPresetColorIndex = colorIndex;
        }

        /// <summary>
        /// Items are only ever appended here, so an index stays valid for its item and a destroyed
        /// item keeps its slot.
        /// </summary>
        public int AddItem(ItemController item)
        {
            items.Add(item);
            return items.Count - 1;
        }

        public void SelectTool(ToolName toolName, object argument = null)
        {
            // A tool that refuses leaves the current one active; None always goes through and only
            // deselects.
            if (toolName != ToolName.None && !_tools[toolName].CanUseTool(toolName))
            {
                return;
            }

            CurrentTool?.OnToolDeselected();
            CurrentToolName = toolName;
            foreach (ToolButton toolButton in toolButtons)
            {
                toolButton.SetSelected(toolButton.toolName == toolName);
            }

            // Choosing the current tool again deselects it and selects it again with the new
            // argument.
            CurrentTool?.OnToolSelected(argument);
        }

        private void Update()
        {
            // Placement follows the cursor before input is read, so this frame's clicks act on the
            // new position.
            if (PlacementSystem.PlacementSystem.IsInPlacementMode)
            {
                PlacementSystem.PlacementSystem.UpdateItemPosition();
            }

            // Undo comes first: Redo is checked only in a frame where Undo was not pressed.
            if (InputActionHelper.Pressed(PlayerAction.Undo))
            {
                Undo();
            }
            else if (InputActionHelper.Pressed(PlayerAction.Redo))
            {
                Redo();
            }

            Tools.IInteriorDesignerTool tool = CurrentTool;
            if (tool == null)
            {
                return;
            }

            // Escape goes to the tool and ends input handling for the frame.
            if (InputActionHelper.Pressed(PlayerAction.Cancel))
            {
                tool.HandleEsc();
                return;
            }

            // Over the UI the tool stops what it shows in the world; the clicks belong to the UI.
            if (Tools.IInteriorDesignerTool.hitUi())
            {
                Process(tool, ToolInputAction.Stop);
                return;
            }

            // The order each frame is starts, then special, alt and interact, hover (every frame),
            // finishes and delete. SpecialBehavior and AltBehavior share LeftShift and LeftAlt
            // with other actions.
            if (InputActionHelper.WasLeftClickPressedThisFrame()) Process(tool, tool.OnLeftClickStart());
            if (InputActionHelper.WasRightClickPressedThisFrame()) Process(tool, tool.OnRightClickStart());
            if (InputActionHelper.Pressed(PlayerAction.SpecialBehavior)) Process(tool, tool.OnSpecialBehaviorStart());
            if (InputActionHelper.Released(PlayerAction.SpecialBehavior)) Process(tool, tool.OnSpecialBehaviorFinish());
            if (InputActionHelper.Pressed(PlayerAction.AltBehavior)) Process(tool, tool.OnAltBehaviorStart());
            if (InputActionHelper.Pressed(PlayerAction.Interact)) Process(tool, tool.OnInteract());
            Process(tool, tool.OnHover());
            if (InputActionHelper.WasLeftClickReleasedThisFrame()) Process(tool, tool.OnLeftClickFinish());
            if (InputActionHelper.WasRightClickReleasedThisFrame()) Process(tool, tool.OnRightClickFinish());
            if (InputActionHelper.Pressed(PlayerAction.Delete)) Process(tool, tool.OnDelete());
        }

        private void Process(Tools.IInteriorDesignerTool tool, ToolInputAction input)
        {
            // A tool switched by an earlier input of this frame gets nothing more.
            if (input == ToolInputAction.None || tool != CurrentTool)
            {
                return;
            }

            // The tool turns the input into an action or null.
            IRevertibleAction action = tool.ProcessAction(input);
            if (action != null)
            {
                Execute(action);
            }
        }

        /// <summary>
        /// Runs the action; only one that succeeds can be undone, and it ends what could be redone.
        /// A tool queued to open after this use opens now.
        /// </summary>
        public void Execute(IRevertibleAction action)
        {
            // A failed Do leaves both stacks as they were.
            if (action.Do())
            {
                _undoStack.Push(action);
                _redoStack.Clear();
            }

            // The queued tool opens even when the action failed.
            if (Tools.IInteriorDesignerTool.toolToOpenAfterUsage != ToolName.None)
            {
                ToolName toolName = Tools.IInteriorDesignerTool.toolToOpenAfterUsage;
                object arguments = Tools.IInteriorDesignerTool.toolToOpenAfterUsageArguments;
                // Cleared before SelectTool, so a tool queued during selection stays for the next
                // Execute.
                Tools.IInteriorDesignerTool.toolToOpenAfterUsage = ToolName.None;
                Tools.IInteriorDesignerTool.toolToOpenAfterUsageArguments = null;
                SelectTool(toolName, arguments);
            }
        }

        public void Undo()
        {
            // A failed Undo leaves the action on top of the undo stack, to be tried again next
            // time.
            if (_undoStack.Count > 0 && _undoStack.Peek().Undo())
            {
                _redoStack.Push(_undoStack.Pop());
            }
        }

        public void Redo()
        {
            // A failed Do leaves the action on top of the redo stack.
            if (_redoStack.Count > 0 && _redoStack.Peek().Do())
            {
                _undoStack.Push(_redoStack.Pop());
            }
        }

        private bool TryChangeBalance(float amount)
        {
            // With a balance of 100, a change of -120 would give -20 and is refused, while -100
            // gives 0 and is accepted.
            if (balance + amount < 0)
            {
                return false;
            }

            balance += amount;
            return true;
        }

        private void ShowMoneyAmountOverlay(Transform target, float amount)
        {
            // The amount is only logged; the overlay only follows the target.
            Debug.Log($"Price: {amount}");
            if (moneyAmountOverlay == null)
            {
                return;
            }

            moneyAmountOverlay.gameObject.SetActive(true);
            moneyAmountOverlay.SetObjectToFollow(target);
        }

        private bool IsItemIndexValid(int index)
        {
            // The null test uses Unity's comparison, so destroyed items count as invalid.
            return index >= 0 && index < items.Count && items[index] != null;
        }

        private bool RaycastFromMouse(int layerMask, out RaycastHit hit)
        {
            // Casts from the main camera through the cursor, up to 100 units, against the given
            // layers only.
            Ray ray = PlacementSystem.PlacementSystem.mainCamera.ScreenPointToRay(InputActionHelper.GetCursorPosition());
            return Physics.Raycast(ray, out hit, 100f, layerMask);
        }

        private int GetSelectedItemControllerIndex()
        {
            if (!RaycastFromMouse(LayerHelper.interactiveItemsAndOutlinedLayerMask, out RaycastHit hit))
            {
                return -1;
            }

            // The hit may be any child, so the nearest ItemController above it is used; -1 when
            // there is none or it is not in items.
            return items.IndexOf(hit.transform.GetComponentInParent<ItemController>());
        }

        private (string, int) GetInteriorElementClicked(int layerMask)
        {
            if (!RaycastFromMouse(layerMask, out RaycastHit hit))
            {
                return (null, -1);
            }

            InteriorElement element = hit.transform.GetComponentInParent<InteriorElement>();
            // Gives the element's UUID and the sub-mesh that was hit, or (null, -1).
            return element == null ? (null, -1) : (element.UUID, element.GetSubMeshIndexFromRaycastHit(hit, true));
        }

        /// <summary>
        /// Gives each listed channel of the item the colour that pick chooses; a clear colour means
        /// the channel has no custom colour.
        /// </summary>
        private void SetColors(int index, List<CustomizableColor> colors, Func<CustomizableColor, SerializableColor> pick)
        {
            List<CustomColor> customColors = items[index].GetItemInstance().customColors;
            foreach (CustomizableColor color in colors)
            {
                // Any colour the channel already has is removed first, so a channel never holds
                // two entries.
                customColors.RemoveAll(x => x.channel == color.channel);
                SerializableColor chosen = pick(color);
                if (chosen != null && chosen.color != Color.clear)
                {
                    customColors.Add(new CustomColor { channel = color.channel, color = chosen.color });
                }
            }
        }
    }
}
