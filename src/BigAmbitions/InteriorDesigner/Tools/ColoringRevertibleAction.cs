/*
 * An undoable color change for the item at an index. It keeps a list of per-channel colors and
 * hands that same list to the static applyColors hook on Do and to undoColors on Undo.
 */
using System;
using System.Collections.Generic;
using BigAmbitions.Items;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class ColoringRevertibleAction : IRevertibleAction
    {
        public static Action<int, List<CustomizableColor>> undoColors;
        public static Action<int, List<CustomizableColor>> applyColors;

        private readonly int _itemIndex;
        private readonly List<CustomizableColor> _colors;

        public ColoringRevertibleAction(int itemIndex, List<CustomizableColor> colors)
        {
            _itemIndex = itemIndex;
            // The action stores the list returned by Copy(), not the caller's list.
            _colors = colors.Copy();
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticData()
        {
            undoColors = null;
            applyColors = null;
        }

        public bool Do()
        {
            // A negative index reports failure, which lets a composite action roll back. If the
            // hook is unset, the call still succeeds.
            if (_itemIndex < 0)
            {
                return false;
            }

            applyColors?.Invoke(_itemIndex, _colors);
            return true;
        }

        public bool Undo()
        {
            if (_itemIndex < 0)
            {
                return false;
            }

            undoColors?.Invoke(_itemIndex, _colors);
            return true;
        }
    }
}
