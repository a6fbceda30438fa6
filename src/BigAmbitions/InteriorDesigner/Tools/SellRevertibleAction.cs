/*
 * Sells a set of placed items as one undoable step. The constructor looks up each item's
 * attachment index once, so Do and Undo pass the same parallel arrays to hideItems, true when
 * selling and false when restoring. The balance change and sold-list update are paired in the same
 * way. An empty index array makes both directions return false without touching the balance.
 */
using System;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class SellRevertibleAction : IRevertibleAction
    {
        public static Action<int[], int[], bool> hideItems;
        public static Action<int[]> addToSoldList;
        public static Action<int[]> removeFromSoldList;
        public static Func<int, int> getAttachmentIndex;
        
        private readonly int[] _itemIndices;
        private readonly int[] _attachmentIndices;
        private readonly float _price;

        public SellRevertibleAction(float price, int[] itemIndices)
        {
            _price = price;
            _itemIndices = itemIndices;
            // Parallel to itemIndices with the same length. itemIndices must be non-null and
            // getAttachmentIndex assigned, since it is invoked without a null check.
            _attachmentIndices = new int[itemIndices.Length];
            for (int i = 0; i < itemIndices.Length; i++)
            {
                // For example, items [4, 9] give [getAttachmentIndex(4), getAttachmentIndex(9)],
                // captured before any item is hidden.
                _attachmentIndices[i] = SellRevertibleAction.getAttachmentIndex.Invoke(itemIndices[i]);
            }

        }
        
        public bool Do()
        {
            if (_itemIndices.Length == 0)
            {
                return false;
            }

            // The price is added here and subtracted on Undo, so the balance returns to its
            // earlier value.
            IRevertibleAction.changeBalance(_price);
            SellRevertibleAction.hideItems?.Invoke(_itemIndices, _attachmentIndices, true);
            SellRevertibleAction.addToSoldList?.Invoke(_itemIndices);
            
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();
            return true;
        }

        public bool Undo()
        {
            if (_itemIndices.Length == 0)
            {
                return false;
            }

            IRevertibleAction.changeBalance(-_price);
            // Reuses the attachment indices captured at construction, so restored items receive
            // the same values that Do passed.
            SellRevertibleAction.hideItems?.Invoke(_itemIndices, _attachmentIndices, false);
            SellRevertibleAction.removeFromSoldList?.Invoke(_itemIndices);
            IInteriorDesignerTool.updateCustomerCapacityPanel?.Invoke();
            return true;
        }
    }
}
