/*
 * Moves a cargo stack from one cargo holder to another as an undoable step, where either side may
 * be a vehicle. Do rejects a move onto the same holder, asks allowMove first when the target is
 * not a vehicle, and then calls moveCargo. Undo calls moveCargo with source and target swapped.
 * Each successful call stores the amount that moveCargo returns, so the next reversal asks for
 * that amount. The box-hiding hook runs in both directions, with its animation switched off while
 * a composite containing a pack-item action is executing.
 */
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class PackageMoveRevertibleAction : PackageRevertibleAction
    {
        private const string CannotStoreErrorKey = "interiordesigner_package_cannot_store";
        private readonly bool _isTargetVehicle;
        private readonly int _targetCargoHolderIndex;
        /// <summary>
        /// Starts at the full stack amount and is replaced by the amount moveCargo returns. For
        /// example, if Do requests 10 and moveCargo returns 6, Undo asks to move 6 back.
        /// </summary>
        private int _amount;
        /// <summary>
        /// Holds only for the first Do and is cleared after it, so later redos animate the box
        /// normally.
        /// </summary>
        private bool _preventFirstAnimation;

        public PackageMoveRevertibleAction(int cargoHolderIndex, int cargoIndex, bool isVehicle,
            CargoInstance cargoInstance, int targetCargoHolderIndex, bool isTargetVehicle, bool preventFirstAnimation) :
            base(cargoHolderIndex, cargoIndex, isVehicle, cargoInstance)
        {
            _preventFirstAnimation = preventFirstAnimation;
            _targetCargoHolderIndex = targetCargoHolderIndex;
            _isTargetVehicle = isTargetVehicle;
            _amount = cargoInstance.amount;
        }

        public override bool Do()
        {
            // The same index together with the same holder kind means source and target are one
            // holder, so nothing is moved.
            if (this.cargoHolderIndex == _targetCargoHolderIndex && this.isVehicle == _isTargetVehicle)
            {
                return false;
            }

            if (!_isTargetVehicle)
            {
                // Comparing with false means an unassigned hook (null result) allows the move.
                // Vehicle targets skip this check entirely.
                if (PackageRevertibleAction.allowMove?.Invoke(_targetCargoHolderIndex, this.cargoInstance.itemName) == false)
                {
                    IInteriorDesignerTool.showErrorNotificationWithItem?.Invoke(CannotStoreErrorKey,
                        _targetCargoHolderIndex);
                    return false;
                }
            }

            (bool didMove, int amount) = PackageRevertibleAction.moveCargo?.Invoke(this.cargoHolderIndex, this.isVehicle, _targetCargoHolderIndex,
                _isTargetVehicle, this.cargoInstance.itemName, _amount, false) ?? (false, 0);

            // This runs whether or not the move succeeded. Animation is passed only when no
            // pack-item composite is running and the first-animation flag is off.
            bool isExecutingComposite = CompositeRevertibleAction.IsExecutingCompositeWith<PackagePackItemRevertibleAction>();
            PackageRevertibleAction.hideBoxIfEmpty?.Invoke(this.cargoHolderIndex, true,
                !isExecutingComposite && !_preventFirstAnimation);

            if (_preventFirstAnimation)
            {
                _preventFirstAnimation = false;
            }

            // This is also false when moveCargo is unassigned, because the null-coalescing
            // fallback yields (false, 0).
            if (!didMove)
            {
                return false;
            }

            _amount = amount;
            PackageRevertibleAction.playSuccessSfx?.Invoke(_isTargetVehicle);
            return true;
        }

        public override bool Undo()
        {
            bool isExecutingComposite = CompositeRevertibleAction.IsExecutingCompositeWith<PackagePackItemRevertibleAction>();
            // The hook runs before cargo is moved back, the reverse of Do's order, with the
            // opposite first flag.
            PackageRevertibleAction.hideBoxIfEmpty?.Invoke(this.cargoHolderIndex, false, !isExecutingComposite);

            (bool didMove, int amount) = PackageRevertibleAction.moveCargo?.Invoke(_targetCargoHolderIndex,
                _isTargetVehicle, this.cargoHolderIndex, this.isVehicle, this.cargoInstance.itemName, _amount, true) ?? (false, 0);
            if (!didMove)
            {
                return false;
            }

            _amount = amount;
            PackageRevertibleAction.playSuccessSfx?.Invoke(this.isVehicle);
            return true;
        }
    }
}
