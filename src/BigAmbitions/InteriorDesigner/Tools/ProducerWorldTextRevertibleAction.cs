/*
 * Undoable edit of an item's world-space text. Do writes the new text and Undo the previous one,
 * skipping the hook when the two are equal, and both return true.
 */
using System;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class ProducerWorldTextRevertibleAction : IRevertibleAction
    {
        public static Action<int, string> setWorldSpaceText;
        private readonly int _itemIndex;
        private readonly string _newText;
        private readonly string _previousText;

        public ProducerWorldTextRevertibleAction(int itemIndex, string previousText, string newText)
        {
            _itemIndex = itemIndex;
            _previousText = previousText;
            _newText = newText;
        }
        
        public bool Do()
        {
            // Compares string contents, so re-entering identical text calls no hook.
            if (_newText != _previousText)
            {
                setWorldSpaceText?.Invoke(_itemIndex, _newText);
            }

            return true;
        }

        public bool Undo()
        {
            if (_newText != _previousText)
            {
                setWorldSpaceText?.Invoke(_itemIndex, _previousText);
            }


            return true;
        }
    }
}
