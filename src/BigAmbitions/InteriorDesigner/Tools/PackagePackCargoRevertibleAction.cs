/*
 * Turns a cargo entry into a visible placed item at the hand tool's recorded position and yaw, as
 * an undoable step. The constructor snapshots the cargo with CloneCargoInstance. Undo re-adds a
 * fresh clone of that snapshot, so repeated undo and redo never hand the same instance to addCargo
 * twice. Undo then hides the item again and closes its overlay, and both directions refresh the
 * customer capacity panel.
 */
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class PackagePackCargoRevertibleAction : PackageRevertibleAction
    {
        private readonly int _itemToMoveIndex;
        /// <summary>
        /// Taken at construction, so later changes to the live cargo instance do not alter what
        /// Undo restores.
        /// </summary>
        private readonly CargoInstance _cargoInstanceForUndo;
        private readonly Vector3 _position;
        private readonly float _yRotation;

        public PackagePackCargoRevertibleAction(int cargoHolderIndex, int cargoIndex, bool isVehicle,
            CargoInstance cargoInstance, int itemToMoveIndex, HandRevertibleAction handRevertibleAction) : base(
            cargoHolderIndex, cargoIndex, isVehicle, cargoInstance)
        {
            _itemToMoveIndex = itemToMoveIndex;
            _cargoInstanceForUndo = PackageRevertibleAction.CloneCargoInstance(cargoInstance);
            _position = handRevertibleAction.newPosition;
            _yRotation = handRevertibleAction.newYRotation;
        }

        public override bool Do()
        {
            PackageRevertibleAction.discardCargoSingleCargoInstance?.Invoke(this.cargoHolderIndex, this.cargoIndex,
                this.isVehicle);

            // Shows the item here, and Undo passes true for the same argument to hide it again.
            IInteriorDesignerTool.hideCreatedItem(_itemToMoveIndex, false, false, true);
            // Passes -1 and null for parent and attachment, unlike the place action, which uses
            // the hand action's parent and attachment point.
            IInteriorDesignerTool.setPositionRotationAndAttachment(_itemToMoveIndex, _position,
                Quaternion.Euler(0, _yRotation, 0), _yRotation, -1, null);
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();
            return true;
        }

        public override bool Undo()
        {
            // Clones again so the stored snapshot stays untouched for any later undo.
            PackageRevertibleAction.addCargo?.Invoke(this.cargoHolderIndex, this.cargoIndex, this.isVehicle, 
                PackageRevertibleAction.CloneCargoInstance(_cargoInstanceForUndo));
            
            IInteriorDesignerTool.hideCreatedItem(_itemToMoveIndex, true, false, true);
            PackageRevertibleAction.closeOverlayIfSelected?.Invoke(_itemToMoveIndex);
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();
            return true;
        }
    }
}
