/*
 * Undoable change of an item's custom queue anchor positions. The constructor copies both lists,
 * so later edits by the caller do not alter history. Each Do or Undo passes yet another copy to
 * setQueueAnchors and returns its result. A negative item index or a list with fewer than two
 * anchors fails without calling the hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class QueueRevertibleAction : IRevertibleAction
    {
        public static Func<int, List<Vector3>, bool> setQueueAnchors;
        private readonly int _itemIndex;
        private readonly List<Vector3> _newCustomAnchorPositions;
        private readonly List<Vector3> _oldCustomAnchorPositions;

        public QueueRevertibleAction(int itemIndex, List<Vector3> oldCustomAnchorPositions,
            List<Vector3> newCustomAnchorPositions)
        {
            _itemIndex = itemIndex;
            // Both lists must be non-null here, since LINQ ToList throws on null.
            _oldCustomAnchorPositions = oldCustomAnchorPositions.ToList();
            _newCustomAnchorPositions = newCustomAnchorPositions.ToList();
        }

        public bool Do()
        {
            // The pattern fails for a null list or a count of 0 or 1. For example, a single anchor
            // makes Do return false.
            if (_itemIndex < 0 || _newCustomAnchorPositions is not { Count: > 1 })
            {
                return false;
            }

            // Passing a copy lets the receiver keep or modify the list without touching the stored
            // history. The hook is called without a null check.
            return setQueueAnchors(_itemIndex, _newCustomAnchorPositions.ToList());
        }

        public bool Undo()
        {
            if (_itemIndex < 0 || _oldCustomAnchorPositions is not { Count: > 1 })
            {
                return false;
            }

            return setQueueAnchors(_itemIndex, _oldCustomAnchorPositions.ToList());
        }
    }
}
