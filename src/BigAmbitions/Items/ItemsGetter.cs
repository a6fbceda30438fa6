using System.Collections.Generic;

namespace BigAmbitions.Items
{
    /// <summary>
    /// Lookup of the loaded Item assets by name.
    /// </summary>
    public static class ItemsGetter
    {
        public const string AddressableLabel = "Items";
        private static readonly Dictionary<string, Item> Items = new Dictionary<string, Item>();

        public static void OnItemsLoaded(IList<Item> items)
        {
            Items.Clear();
            foreach (Item item in items)
            {
                Items.Add(item.name, item);
            }
        }

        /// <summary>
        /// Callers read the result without a check, so a name that was not loaded throws.
        /// </summary>
        public static Item GetByName(string itemName)
        {
            if (!Items.TryGetValue(itemName, out Item item))
            {
                throw new KeyNotFoundException($"No item named {itemName}");
            }
            return item;
        }
    }
}
