using System;
using System.Collections.Generic;

namespace BigAmbitions.Items
{
    /// <summary>
    /// An amount of one item held as cargo, with what it cost.
    /// </summary>
    [Serializable]
    public class CargoInstance
    {
        public string itemName;
        public int amount;
        public float pricePerUnit;
        public bool paid;
        public List<CustomColor> customColors;
        public List<NestedCargoInstance> nestedCargoInstances = new List<NestedCargoInstance>();

        public CargoInstance(string itemName, int amount, float pricePerUnit, bool paid, List<CustomColor> customColors)
        {
            this.itemName = itemName;
            this.amount = amount;
            this.pricePerUnit = pricePerUnit;
            this.paid = paid;
            this.customColors = customColors;
        }
    }

    /// <summary>
    /// Cargo packed inside another cargo, such as the contents of a packed item.
    /// </summary>
    [Serializable]
    public class NestedCargoInstance
    {
        public string itemName;
        public int amount;
        public float pricePerUnit;
        public List<CustomColor> customColors;

        public NestedCargoInstance(string itemName, int amount, float pricePerUnit, List<CustomColor> customColors)
        {
            this.itemName = itemName;
            this.amount = amount;
            this.pricePerUnit = pricePerUnit;
            this.customColors = customColors;
        }
    }
}
