/*
 * Records the placement of a newly bought furniture item so that it can be redone or undone. Like
 * the duplicate action, it keeps only the destination pose from a HandRevertibleAction. Do charges
 * the price, unhides the item with the first hideCreatedItem flag false, places it, and refreshes
 * capacity. Undo refunds and hides the item with the first flag true, without moving it. The
 * result of tryChangeBalance is ignored and both methods return true.
 */
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools {
    public class FurnitureRevertibleAction : IRevertibleAction {
        private readonly float _price;

        private readonly Vector3 _position;
        private readonly SerializableQuaternion _rotation;
        private readonly float _yRotation;

        private readonly int _parentItemIndex;
        private readonly AttachmentPoint _attachmentPoint;

        public int ItemIndex { get; }

        public FurnitureRevertibleAction(int itemIndex, float price, HandRevertibleAction handRevertibleAction) {
            ItemIndex = itemIndex;
            _price = price;

            _position = handRevertibleAction.newPosition;
            _rotation = handRevertibleAction.newRotation;
            _yRotation = handRevertibleAction.newYRotation;
            _parentItemIndex = handRevertibleAction.newParentItemIndex;
            _attachmentPoint = handRevertibleAction.newAttachmentPoint;
        }

        /// <summary>
        /// Exposes the stored yaw, which is the newYRotation taken from the hand move at
        /// construction.
        /// </summary>
        public float GetYRotation() => _yRotation;

        public bool Do() {
            IRevertibleAction.tryChangeBalance(-_price);
            IInteriorDesignerTool.hideCreatedItem(ItemIndex, false, false, true);
            IInteriorDesignerTool.setPositionRotationAndAttachment(ItemIndex, _position, _rotation, _yRotation,
                _parentItemIndex, _attachmentPoint);
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();

            return true;
        }


        /// <summary>
        /// Undo leaves the position untouched; hiding the item is enough, because Do reapplies the
        /// full pose on redo.
        /// </summary>
        public bool Undo() {
            IRevertibleAction.tryChangeBalance(_price);
            IInteriorDesignerTool.hideCreatedItem(ItemIndex, true, false, true);
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();

            return true;
        }
    }
}
