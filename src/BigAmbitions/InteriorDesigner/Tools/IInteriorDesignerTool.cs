/*
 * Defines the contract every interior designer tool follows, plus static hooks shared by all
 * tools. The host fills these delegates and fields so tools can read selection, hit tests and UI
 * state, show errors, open other tools or run actions without holding a reference to the host.
 * Each input hook returns a ToolInputAction for ProcessAction to handle. ProcessAction returns an
 * IRevertibleAction to run, or null.
 */
using System;
using UnityEngine;
using BigAmbitions.Items;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public interface IInteriorDesignerTool
    {
        /// <summary>
        /// Runs at subsystem registration, before the first scene loads, so every hook, the
        /// follow-up tool fields and overrideItemIndex start each play session unset.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticData()
        {
            showErrorNotification = null;
            showErrorNotificationWithItem = null;
            showErrorNotificationWithVehicle = null;
            executeActionThroughCode = null;
            openTool = null;
            showMoneyAmountOverlay = null;
            hideMoneyAmountOverlay = null;
            toolToOpenAfterUsage = ToolName.None;
            toolToOpenAfterUsageArguments = null;
            overrideItemIndex = -1;
            showOverlays = null;
            hideOverlays = null;
            setAutoFillShowcaseShelvesPause = null;
            hitUi = null;
            getSelectedItemControllerIndex = null;
            getSelectedVehicleControllerIndex = null;
            getInteriorElementClicked = null;
            getItemTransformAtIndex = null;
            moveItemWithHandTool = null;
            setPositionRotationAndAttachment = null;
            setPositionRotationAndAttachmentWithoutAnimation = null;
            isItemIndexValid = null;
            updateCustomerCapacityPanel = null;
            hideCreatedItem = null;
        }
        
        public static Action<string> showErrorNotification;
        public static Action<string, int> showErrorNotificationWithItem;
        public static Action<string, int> showErrorNotificationWithVehicle;
        public static Action<IRevertibleAction> executeActionThroughCode;
        public static Action<ToolName, object> openTool;
        public static Action<Transform, float> showMoneyAmountOverlay;
        public static Action hideMoneyAmountOverlay;
        /// <summary>
        /// These two fields hold a tool to open later and its arguments; ToolButton clears both
        /// when the user switches tools directly.
        /// </summary>
        public static ToolName toolToOpenAfterUsage = ToolName.None;
        public static object toolToOpenAfterUsageArguments;
        public static int overrideItemIndex = -1;
        public static Action showOverlays;
        public static Action hideOverlays;
        public static Action<bool> setAutoFillShowcaseShelvesPause;
        public static Func<bool> hitUi;
        public static Func<int> getSelectedItemControllerIndex;
        public static Func<int> getSelectedVehicleControllerIndex;
        /// <summary>
        /// Takes a layer mask and returns an element UUID with an index. EyedropperTool treats a
        /// null or blank UUID, or a negative index, as no hit.
        /// </summary>
        public static Func<int, (string, int)> getInteriorElementClicked;
        public static Func<int, Transform> getItemTransformAtIndex;

        /// <summary>
        /// Moves an item with HandTool with animation. ( used for move hand move item and create/delete item animations )
        /// </summary>
        public static Action<int, Func<HandRevertibleAction, IRevertibleAction>, Action> moveItemWithHandTool;
        public static Action<int, Vector3, SerializableQuaternion, float, int, AttachmentPoint> setPositionRotationAndAttachment;
        public static Action<int, Vector3, SerializableQuaternion, float, int, AttachmentPoint> setPositionRotationAndAttachmentWithoutAnimation;
        
        public static Func<int, bool> isItemIndexValid;
        public static Action updateCustomerCapacityPanel;
        public static Action<int, bool, bool, bool> hideCreatedItem;
        IRevertibleAction ProcessAction(ToolInputAction action);
        void OnToolSelected(object obj = null);
        void OnToolDeselected();
        /// <summary>
        /// The default input handlers return None, so a tool overrides only the inputs it reacts
        /// to.
        /// </summary>
        ToolInputAction OnHover() => ToolInputAction.None;
        ToolInputAction OnLeftClickStart() => ToolInputAction.None;
        ToolInputAction OnLeftClickFinish() => ToolInputAction.None;
        ToolInputAction OnRightClickStart() => ToolInputAction.None;
        ToolInputAction OnRightClickFinish() => ToolInputAction.None;
        ToolInputAction OnInteract() => ToolInputAction.None;
        ToolInputAction OnSpecialBehaviorStart() => ToolInputAction.None;
        ToolInputAction OnSpecialBehaviorFinish() => ToolInputAction.None;
        ToolInputAction OnAltBehaviorStart() => ToolInputAction.None;
        ToolInputAction OnDelete() => ToolInputAction.None;
        /// <summary>
        /// HandleEsc reports whether the tool consumed Escape, and BlockMouseMoveInput lets a tool
        /// suppress mouse-move input while one of its modes is active.
        /// </summary>
        bool HandleEsc() => false;
        bool BlockMouseMoveInput() => false;
        /// <summary>
        /// Every tool is allowed unless this is overridden.
        /// </summary>
        bool CanUseTool(ToolName tool) => true;
    }

    /// <summary>
    /// Wraps the simplified per-material data of an element preset.
    /// </summary>
    public class InteriorElementPresetData
    {
        public BA_Packages.InteriorDesigner.Scripts.InteriorElements.MaterialIndexDataSimplified[] materialIndicesData;
    }
}
