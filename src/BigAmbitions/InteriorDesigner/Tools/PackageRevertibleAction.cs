/*
 * Base for undoable cargo actions. It stores the source holder index, cargo index, vehicle flag
 * and cargo instance, and exposes static delegate hooks that subclasses call to change cargo and
 * visuals. Most calls go through ?., so an unassigned hook is skipped, but a few subclasses call
 * hooks directly. ResetStaticData clears every hook at startup, so delegates from an earlier play
 * session do not survive into the next. CloneCargoInstance builds deep copies, so snapshots kept
 * for undo do not share lists with live cargo.
 */
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public abstract class PackageRevertibleAction : IRevertibleAction
    {
        public static System.Action<int, int, bool> discardCargo;
        public static System.Action<int, int, bool> discardCargoSingleCargoInstance;
        public static System.Action<int, int, bool, CargoInstance> addCargo;
        public static System.Action<int, int, bool, CargoInstance> addSingleCargo;
        public static System.Action<int, int, bool> discardSingleCargo;
        /// <summary>
        /// Arguments in order are source index, source-is-vehicle, target index, target-is-vehicle,
        /// item name, amount, and a flag that Do passes as false and Undo as true. It returns
        /// whether anything moved and an amount that the caller keeps for reversal.
        /// </summary>
        public static System.Func<int, bool, int, bool, string, int, bool, (bool, int)> moveCargo;
        

        /// <summary>
        /// Arguments are holder index and two flags. Callers pass true as the first flag when
        /// taking cargo out and false when putting it back. The second flag is an animation switch.
        /// </summary>
        public static System.Action<int, bool, bool> hideBoxIfEmpty;
        public static System.Action<bool> playSuccessSfx;
        public static System.Action<int> removeFromParentStackedItems;
        /// <summary>
        /// Receives the target holder index and item name. PackageMoveRevertibleAction consults it
        /// only for non-vehicle targets.
        /// </summary>
        public static System.Func<int, string, bool> allowMove;
        public static System.Action<int> closeOverlayIfSelected;
        
        /// <summary>
        /// For the pack-item action this is the packed item's own index rather than a cargo holder.
        /// </summary>
        protected readonly int cargoHolderIndex;
        protected readonly int cargoIndex;
        protected readonly bool isVehicle;
        protected readonly CargoInstance cargoInstance;

        public abstract bool Do();
        public abstract bool Undo();

        protected PackageRevertibleAction(int cargoHolderIndex, int cargoIndex, bool isVehicle,
            CargoInstance cargoInstance)
        {
            this.cargoHolderIndex = cargoHolderIndex;
            this.cargoIndex = cargoIndex;
            this.isVehicle = isVehicle;
            this.cargoInstance = cargoInstance;
        }

        /// <summary>
        /// SubsystemRegistration runs before the first scene loads on each start, so all eleven
        /// hooks start null until assigned again.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticData()
        {
            discardCargo = null;
            discardCargoSingleCargoInstance = null;
            addCargo = null;
            addSingleCargo = null;
            discardSingleCargo = null;
            moveCargo = null;
            
            hideBoxIfEmpty = null;
            allowMove = null;
            closeOverlayIfSelected = null;
            playSuccessSfx = null;
            removeFromParentStackedItems = null;
        }

        /// <summary>
        /// Copies with the source's full amount.
        /// </summary>
        protected static CargoInstance CloneCargoInstance(CargoInstance source)
        {
            return PackageRevertibleAction.CloneCargoInstance(source, source.amount);
        }


        protected static CargoInstance CloneCargoInstance(CargoInstance source, int amount)
        {
            // Builds a new instance with the given amount and copies price, paid flag and colour
            // list. The nested list is replaced by a rebuilt copy.
            return new CargoInstance(source.itemName, amount, source.pricePerUnit, source.paid,
                PackageRevertibleAction.CopyCustomColors(source.customColors))
            {
                nestedCargoInstances = PackageRevertibleAction.CopyNestedCargo(source.nestedCargoInstances)
            };
        }

        private static List<CustomColor> CopyCustomColors(List<CustomColor> customColors)
        {
            // Keeps null as null, unlike the nested cargo copy.
            if (customColors == null)
            {
                return null;
            }

            List<CustomColor> copy = new List<CustomColor>(customColors.Count);
            for (int i = 0; i < customColors.Count; i++)
            {
                // Each colour is copied through Copy, so edits to the clone's colours do not reach
                // the source.
                copy.Add(customColors[i].Copy());
            }

            return copy;
        }
        
        private static List<NestedCargoInstance> CopyNestedCargo(List<NestedCargoInstance> nestedCargoInstances)
        {
            // A null nested list becomes an empty one, so every clone has a non-null nested list.
            if (nestedCargoInstances == null)
            {
                return new List<NestedCargoInstance>();
            }

            List<NestedCargoInstance> copy =
                new List<NestedCargoInstance>(nestedCargoInstances.Count);
            for (int i = 0; i < nestedCargoInstances.Count; i++)
            {
                NestedCargoInstance nested = nestedCargoInstances[i];
                // Each nested entry is rebuilt from item name, amount, price and a copied colour
                // list.
                copy.Add(new NestedCargoInstance(nested.itemName, nested.amount, nested.pricePerUnit,
                    PackageRevertibleAction.CopyCustomColors(nested.customColors)));
            }

            return copy;
        }
    }
}
