/*
 * Undoable change of a producer item's stock option by item name. Do applies the new name and Undo
 * restores the previous one, each only when the two differ. Both return true, so an unchanged
 * selection still counts as done without calling the hook.
 */
using System;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class ProducerDropdownRevertibleAction : IRevertibleAction
    {
        public static Action<int, string> setStockOption;
        private readonly int _itemIndex;
        private readonly string _newItemName;
        private readonly string _previousItemName;
        
        public ProducerDropdownRevertibleAction(int itemIndex, string previousItemName, string newItemName)
        {
            _itemIndex = itemIndex;
            _previousItemName = previousItemName;
            _newItemName = newItemName;
        }
        
        public bool Do()
        {
            // String != compares contents, so equal names given as separate instances still skip
            // the hook.
            if (_newItemName != _previousItemName)
            {
                setStockOption?.Invoke(_itemIndex, _newItemName);
            }

            return true;
        }

        public bool Undo()
        {
            if (_newItemName != _previousItemName)
            {
                setStockOption?.Invoke(_itemIndex, _previousItemName);
            }

            return true;
        }
    }
}
