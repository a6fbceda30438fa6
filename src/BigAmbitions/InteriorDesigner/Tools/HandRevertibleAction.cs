/*
 * Records a move of one item between two full poses, each made of a position, a quaternion
 * rotation, a yaw, a parent item index and an attachment point. Do applies the new pose and Undo
 * applies the old one through setPositionRotationAndAttachment, and both always return true. The
 * public new fields are also read by the duplicate and furniture actions to take the drop pose, so
 * those actions copy whatever values these fields hold at the moment they are constructed.
 */
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools {
    public class HandRevertibleAction : IRevertibleAction {
        private readonly int _itemIndex;

        public readonly AttachmentPoint newAttachmentPoint;
        public readonly int newParentItemIndex;
        public readonly float newYRotation;

        public readonly AttachmentPoint oldAttachmentPoint;
        public readonly int oldParentItemIndex;
        public readonly float oldYRotation;
        /// <summary>
        /// The position and rotation fields are not readonly, so a change made after construction
        /// alters what Do or Undo apply and what later-built actions copy.
        /// </summary>
        public Vector3 newPosition;

        public SerializableQuaternion newRotation;
        public Vector3 oldPosition;

        public SerializableQuaternion oldRotation;

        public HandRevertibleAction(int itemIndex, Vector3 oldPosition, SerializableQuaternion oldRotation,
            float oldYRotation,
            int oldParentItemIndex,
            AttachmentPoint oldAttachmentPoint,
            Vector3 newPosition, SerializableQuaternion newRotation, float newYRotation, int newParentItemIndex,
            AttachmentPoint newAttachmentPoint) {
            _itemIndex = itemIndex;

            this.oldPosition = oldPosition;
            this.oldRotation = oldRotation;
            this.oldYRotation = oldYRotation;
            this.oldParentItemIndex = oldParentItemIndex;
            this.oldAttachmentPoint = oldAttachmentPoint;

            this.newPosition = newPosition;
            this.newRotation = newRotation;
            this.newYRotation = newYRotation;
            this.newParentItemIndex = newParentItemIndex;
            this.newAttachmentPoint = newAttachmentPoint;
        }


        public bool Do() {
            IInteriorDesignerTool.setPositionRotationAndAttachment(_itemIndex, newPosition, newRotation, newYRotation,
                newParentItemIndex, newAttachmentPoint);
            return true;
        }

        /// <summary>
        /// Undo restores the parent and attachment as well as the pose, so an item taken off a
        /// parent goes back onto it.
        /// </summary>
        public bool Undo() {
            IInteriorDesignerTool.setPositionRotationAndAttachment(_itemIndex, oldPosition, oldRotation, oldYRotation,
                oldParentItemIndex, oldAttachmentPoint);
            return true;
        }
    }
}
