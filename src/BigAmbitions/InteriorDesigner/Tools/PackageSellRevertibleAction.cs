/*
 * Sells an entire cargo entry as an undoable step. Do discards it, runs the box hook and adds the
 * price to the balance. Undo runs the box hook the other way, re-adds the cargo instance held
 * since construction and subtracts the same price. It re-adds that original instance rather than a
 * clone.
 */
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class PackageSellRevertibleAction : PackageRevertibleAction
    {
        private readonly float _price;

        public PackageSellRevertibleAction(int cargoHolderIndex, int cargoIndex, bool isVehicle,
            CargoInstance cargoInstance, float price) : base(cargoHolderIndex, cargoIndex, isVehicle, cargoInstance)
        {
            _price = price;
        }

        public override bool Do()
        {
            PackageRevertibleAction.discardCargo?.Invoke(this.cargoHolderIndex, this.cargoIndex, this.isVehicle);
            PackageRevertibleAction.hideBoxIfEmpty?.Invoke(this.cargoHolderIndex, true, true);
            // Called without a null check, so changeBalance must be assigned. The same price is
            // subtracted on Undo, so the net change after undo is zero.
            IRevertibleAction.changeBalance(_price);
            return true;
        }

        public override bool Undo()
        {
            // The box hook runs before the cargo is re-added, the reverse of Do, where it runs
            // after discarding.
            PackageRevertibleAction.hideBoxIfEmpty?.Invoke(this.cargoHolderIndex, false, true);
            PackageRevertibleAction.addCargo?.Invoke(this.cargoHolderIndex, this.cargoIndex, this.isVehicle, this.cargoInstance);
            IRevertibleAction.changeBalance(-_price);
            return true;
        }
    }
}
