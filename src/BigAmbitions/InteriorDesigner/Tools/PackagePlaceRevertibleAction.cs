/*
 * Takes one unit out of a cargo entry and places it as a visible item. The placement uses the
 * position, yaw, parent item and attachment point chosen by the hand action. Do discards a single
 * unit, lets the box hook react, then shows and positions the item. Undo adds one unit back from a
 * one-unit snapshot, reverses the box hook, hides the item and closes its overlay.
 */
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class PackagePlaceRevertibleAction : PackageRevertibleAction
    {
        private readonly int _itemToMoveIndex;
        private readonly CargoInstance _cargoInstanceForUndo;
        private readonly Vector3 _position;
        private readonly float _yRotation;
        private readonly int _parentItemIndex;
        private readonly AttachmentPoint _attachmentPoint;

        public PackagePlaceRevertibleAction(int cargoHolderIndex, int cargoIndex, bool isVehicle,
            CargoInstance cargoInstance,
            int itemToMoveIndex, HandRevertibleAction handRevertibleAction) : base(cargoHolderIndex, cargoIndex,
            isVehicle, cargoInstance)
        {
            _itemToMoveIndex = itemToMoveIndex;
            // Forces the amount to 1, so a stack of 5 is snapshotted as 1 and Undo returns only
            // the unit this action removed.
            _cargoInstanceForUndo = PackageRevertibleAction.CloneCargoInstance(cargoInstance, 1);
            _position = handRevertibleAction.newPosition;
            _yRotation = handRevertibleAction.newYRotation;
            _parentItemIndex = handRevertibleAction.newParentItemIndex;
            _attachmentPoint = handRevertibleAction.newAttachmentPoint;
        }

        public override bool Do()
        {
            PackageRevertibleAction.discardSingleCargo?.Invoke(this.cargoHolderIndex, this.cargoIndex, this.isVehicle);
            PackageRevertibleAction.hideBoxIfEmpty?.Invoke(this.cargoHolderIndex, true, true);

            IInteriorDesignerTool.hideCreatedItem(_itemToMoveIndex, false, false, true);
            // Unlike the pack actions, this keeps the hand action's parent and attachment point so
            // the item can sit attached to another item.
            IInteriorDesignerTool.setPositionRotationAndAttachment(_itemToMoveIndex, _position,
                Quaternion.Euler(0, _yRotation, 0), _yRotation, _parentItemIndex, _attachmentPoint);
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();
            return true;
        }

        public override bool Undo()
        {
            // A fresh one-unit clone each time keeps the stored snapshot independent of what
            // addSingleCargo does with it.
            PackageRevertibleAction.addSingleCargo?.Invoke(this.cargoHolderIndex, this.cargoIndex, this.isVehicle,
                PackageRevertibleAction.CloneCargoInstance(_cargoInstanceForUndo, 1));
            PackageRevertibleAction.hideBoxIfEmpty?.Invoke(this.cargoHolderIndex, false, true);
            
            IInteriorDesignerTool.hideCreatedItem(_itemToMoveIndex, true, false, true);
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();
            PackageRevertibleAction.closeOverlayIfSelected?.Invoke(_itemToMoveIndex);
            return true;
        }
    }
}
