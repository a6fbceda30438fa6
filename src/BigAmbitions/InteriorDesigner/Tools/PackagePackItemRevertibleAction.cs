/*
 * Packs a placed item into a box. Do detaches the item from whatever it is stacked on and hides
 * it, then shows the box at the hand tool's recorded position and yaw if the box index is valid.
 * Undo shows the item again with a placement sound and hides the box. The base cargoHolderIndex
 * holds the packed item's own index here, with cargoIndex -1 and isVehicle false. This type and
 * PackageMoveRevertibleAction each check for composites containing the other to silence box
 * animation.
 */
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class PackagePackItemRevertibleAction : PackageRevertibleAction
    {
        /// <summary>
        /// Undo invokes this without a null check, so it must be assigned before any undo runs.
        /// </summary>
        public static System.Action<int> playPlaceSfx;
        
        private readonly int _itemToMoveIndex;
        private readonly int _boxIndex;
        private readonly Vector3 _position;
        private readonly float _yRotation;

        public PackagePackItemRevertibleAction(int cargoHolderIndex,
            CargoInstance cargoInstance, int boxIndex, HandRevertibleAction handRevertibleAction) : base(
            cargoHolderIndex, -1, false, cargoInstance)
        {
            _boxIndex = boxIndex;
            _position = handRevertibleAction.newPosition;
            _yRotation = handRevertibleAction.newYRotation;
        }

        public override bool Do()
        {
            // Called directly rather than through ?., so the hook must be assigned. It runs before
            // the item is hidden.
            PackageRevertibleAction.removeFromParentStackedItems(this.cargoHolderIndex);
            
            // hide self
            IInteriorDesignerTool.hideCreatedItem(this.cargoHolderIndex, true, false, true);
            
            // move the box
            if (IInteriorDesignerTool.isItemIndexValid(_boxIndex))
            {
                IInteriorDesignerTool.hideCreatedItem(_boxIndex, false, false, true);
                IInteriorDesignerTool.setPositionRotationAndAttachment(_boxIndex, _position,
                    Quaternion.Euler(0, _yRotation, 0), _yRotation, -1, null);
            }

            PackageRevertibleAction.closeOverlayIfSelected?.Invoke(this.cargoHolderIndex);
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();
            
            return true;
        }

        public override bool Undo()
        {
            IInteriorDesignerTool.hideCreatedItem(this.cargoHolderIndex, false, false, true);
            PackagePackItemRevertibleAction.playPlaceSfx(this.cargoHolderIndex);

            if (IInteriorDesignerTool.isItemIndexValid(_boxIndex))
            {
                bool isExecutingComposite =
                    CompositeRevertibleAction.IsExecutingCompositeWith<PackageMoveRevertibleAction>();
                // Box animation is suppressed while a composite containing a move action is
                // executing, to match the move action's own check.
                IInteriorDesignerTool.hideCreatedItem(_boxIndex, true, false, !isExecutingComposite);
                PackageRevertibleAction.closeOverlayIfSelected?.Invoke(_boxIndex);
            }

            // Closes the overlay of the item itself even when the box was invalid.
            PackageRevertibleAction.closeOverlayIfSelected?.Invoke(this.cargoHolderIndex);
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();
            return true;
        }
    }
}
