/*
 * Undoable change of a factory machine's recipe id and workstation type id, always applied
 * together as a pair. Do sends the new pair and Undo the previous pair through
 * setFactoryMachineOption, skipping the call when neither id changed. Both return true either way.
 */
using System;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class ProducerFactoryMachineRevertibleAction : IRevertibleAction
    {
        /// <summary>
        /// Arguments in order are item index, recipe id and workstation type id.
        /// </summary>
        public static Action<int, string, string> setFactoryMachineOption;

        private readonly int _itemIndex;
        private readonly string _newFactoryWorkstationTypeId;
        private readonly string _newSelectedRecipeId;
        private readonly string _previousFactoryWorkstationTypeId;
        private readonly string _previousSelectedRecipeId;

        /// <summary>
        /// Parameter order is previous recipe, new recipe, previous workstation, new workstation,
        /// which differs from the field declaration order.
        /// </summary>
        public ProducerFactoryMachineRevertibleAction(int itemIndex, string previousSelectedRecipeId,
            string newSelectedRecipeId,
            string previousFactoryWorkstationTypeId, string newFactoryWorkstationTypeId)
        {
            _itemIndex = itemIndex;
            _previousSelectedRecipeId = previousSelectedRecipeId;
            _newSelectedRecipeId = newSelectedRecipeId;
            _previousFactoryWorkstationTypeId = previousFactoryWorkstationTypeId;
            _newFactoryWorkstationTypeId = newFactoryWorkstationTypeId;
        }

        public bool Do()
        {
            // A change in either id sends both. For example, a new recipe with the same
            // workstation passes the unchanged workstation id along.
            if (_newSelectedRecipeId != _previousSelectedRecipeId ||
                _newFactoryWorkstationTypeId != _previousFactoryWorkstationTypeId)
            {
                setFactoryMachineOption?.Invoke(_itemIndex, _newSelectedRecipeId, _newFactoryWorkstationTypeId);
            }

            return true;
        }

        public bool Undo()
        {
            if (_newSelectedRecipeId != _previousSelectedRecipeId ||
                _newFactoryWorkstationTypeId != _previousFactoryWorkstationTypeId)
            {
                setFactoryMachineOption?.Invoke(_itemIndex, _previousSelectedRecipeId,
                    _previousFactoryWorkstationTypeId);
            }

            return true;
        }
    }
}
