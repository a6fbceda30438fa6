/*
 * Records the duplication of an item together with its child items so that the copy can be redone
 * or undone. The constructor copies only the destination pose and attachment from a
 * HandRevertibleAction's new fields. Do charges the price, calls hideCreatedItem with the first
 * flag false for the item and each child, places the item at the stored pose, and refreshes the
 * customer capacity panel. Undo refunds the price and makes the same hideCreatedItem calls with
 * the first flag true, without moving anything. Both return true whatever tryChangeBalance
 * reports.
 */
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools {
    public class DuplicateRevertibleAction : IRevertibleAction {
        /// <summary>
        /// Indexes of child items that are toggled along with the main item; they are passed with
        /// the second flag true, while the main item gets false.
        /// </summary>
        private readonly int[] _affectedChildIndexes;
        private readonly float _price;

        private readonly Vector3 _position;
        private readonly SerializableQuaternion _rotation;
        private readonly float _yRotation;

        private readonly int _parentItemIndex;
        private readonly AttachmentPoint _attachmentPoint;

        public int ItemIndex { get; }

        public DuplicateRevertibleAction(int itemIndex, int[] affectedChildIndexes, float price,
            HandRevertibleAction handRevertibleAction) {
            ItemIndex = itemIndex;
            _affectedChildIndexes = affectedChildIndexes;
            _price = price;

            // Only the new side of the hand move is kept, because Undo hides the copy rather than
            // moving it back to an old pose.
            _position = handRevertibleAction.newPosition;
            _rotation = handRevertibleAction.newRotation;
            _yRotation = handRevertibleAction.newYRotation;
            _parentItemIndex = handRevertibleAction.newParentItemIndex;
            _attachmentPoint = handRevertibleAction.newAttachmentPoint;
        }

        public bool Do() {
            IRevertibleAction.tryChangeBalance(-_price);
            IInteriorDesignerTool.hideCreatedItem(ItemIndex, false, false, true);
            foreach (int childIndex in _affectedChildIndexes) {
                IInteriorDesignerTool.hideCreatedItem(childIndex, false, true, true);
            }

            IInteriorDesignerTool.setPositionRotationAndAttachment(ItemIndex, _position, _rotation, _yRotation,
                _parentItemIndex, _attachmentPoint);
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();

            return true;
        }


        public bool Undo() {
            IRevertibleAction.tryChangeBalance(_price);
            IInteriorDesignerTool.hideCreatedItem(ItemIndex, true, false, true);
            foreach (int childIndex in _affectedChildIndexes) {
                IInteriorDesignerTool.hideCreatedItem(childIndex, true, true, true);
            }

            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();

            return true;
        }
    }
}
