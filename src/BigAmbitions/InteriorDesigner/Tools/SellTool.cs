/*
 * Sells interior items through delegates the owner assigns to supply item data and carry out
 * effects. Hover sums the sell prices of the indices linked to the hovered item and shows a money
 * overlay. Perform turns those indices into a SellRevertibleAction, or in for-sale mode only
 * toggles the item's for-sale flag. Both paths share _selectedIndex and _moneyOverlayVisible, so
 * the overlay is not rebuilt while the pointer stays on one item. The alt behavior toggles
 * for-sale mode only in the blueprint creator with dev mode on, and deselecting the tool leaves
 * that mode.
 */
using System;
using System.Linq;
using BigAmbitions.SoundSystem;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class SellTool : IInteriorDesignerTool
    {
        /// <summary>
        /// -1 means no item; ProcessHover compares the hovered index against this to skip redrawing
        /// the overlay.
        /// </summary>
        private int _selectedIndex = -1;
        private bool _currentForSaleModeState = false;
        private bool _moneyOverlayVisible = false;

        public Action<bool> changeHighlightColors;
        /// <summary>
        /// getIsOccupied, getItemsToSellIndices, getSellPrice and sellableDespitePrice are called
        /// without null checks, so they must be assigned before hover or perform input arrives.
        /// </summary>
        public Func<int, bool> getIsOccupied;
        public Func<int, int[]> getItemsToSellIndices;
        public Func<int, float> getSellPrice;
        public Func<bool> isInDevMode;
        public Func<int, bool> sellableDespitePrice;
        
        public Func<bool> isInBlueprintCreator;

        public Action<bool> showAllItemHighlights;
        public Action<int> toggleItemForSale;

        public ToolInputAction OnLeftClickFinish() => ToolInputAction.Perform;
        public ToolInputAction OnHover() => ToolInputAction.Hover;
        public ToolInputAction OnSpecialBehaviorStart() => ToolInputAction.StartSpecialBehavior;
        public ToolInputAction OnSpecialBehaviorFinish() => ToolInputAction.StopSpecialBehavior;
        public ToolInputAction OnAltBehaviorStart() => ToolInputAction.StartAltBehavior;

        public IRevertibleAction ProcessAction(ToolInputAction action)
        {
            if (action == ToolInputAction.Perform)
            {
                _selectedIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
                if (_selectedIndex < 0)
                { 
                    return null;
                }

                // Hiding here and clearing the flag makes the next hover, even on the same item,
                // show the overlay again with current prices.
                IInteriorDesignerTool.hideMoneyAmountOverlay();
                _moneyOverlayVisible = false;

                if (_currentForSaleModeState)
                {
                    toggleItemForSale?.Invoke(_selectedIndex);
                    return null;
                }

                return SellItem(_selectedIndex);
            }

            if (action == ToolInputAction.Hover)
            {
                ProcessHover();
            }

            if (action == ToolInputAction.StartAltBehavior)
            {
                if (isInBlueprintCreator?.Invoke() == true)
                {
                    if (isInDevMode?.Invoke() == true)
                    {
                        ToggleForSaleModeState();
                    }
                }
            }

            return null;
        }

        public void OnToolSelected(object obj = null)
        {
            changeHighlightColors?.Invoke(true);

        }

        public void OnToolDeselected()
        {
            changeHighlightColors?.Invoke(false);

            // Leaving for-sale mode on deselect also hides the highlights, and resetting the
            // selection forces the next hover to rebuild the overlay.
            if (_currentForSaleModeState)
            {
                ToggleForSaleModeState();
            }

            IInteriorDesignerTool.hideMoneyAmountOverlay();
            _moneyOverlayVisible = false;

            _selectedIndex = -1;
        }



        private void ProcessHover()
        {
            var itemControllerIndex = IInteriorDesignerTool.getSelectedItemControllerIndex();
            if (itemControllerIndex < 0)
            {
                IInteriorDesignerTool.hideMoneyAmountOverlay();
                _moneyOverlayVisible = false;
                return;
            }

            if (itemControllerIndex == _selectedIndex && _moneyOverlayVisible)
            {
                return;
            }

            // Another item: the overlay shows again only if this one has something to sell.
            IInteriorDesignerTool.hideMoneyAmountOverlay();
            _moneyOverlayVisible = false;

            _selectedIndex = itemControllerIndex;
            var itemsToSellIndices = getItemsToSellIndices(_selectedIndex);

            if (itemsToSellIndices.Length == 0)
            {
                return;
            }

            var itemTransform = IInteriorDesignerTool.getItemTransformAtIndex(_selectedIndex);
            float totalPrice = itemsToSellIndices.Select(x => getSellPrice(x)).Sum();

            // Both sides are evaluated; a total of 0 still shows the overlay, reading 0, when
            // sellableDespitePrice allows the item.
            if (totalPrice > 0 | sellableDespitePrice(_selectedIndex))
            {
                IInteriorDesignerTool.showMoneyAmountOverlay(itemTransform, totalPrice);
                _moneyOverlayVisible = true;
            }
        }

        public IRevertibleAction SellItem(int itemIndex) 
        {
            // A zero-price sale is allowed for items flagged by sellableDespitePrice, or while
            // editing blueprints in dev mode.
            var needToSellAnyway = sellableDespitePrice(itemIndex) || (isInDevMode() && isInBlueprintCreator());

            var itemsToSellIndices = getItemsToSellIndices(itemIndex);
            if (itemsToSellIndices != null && itemsToSellIndices.Length == 0)
            {
                return null;
            }

            var totalPrice = itemsToSellIndices.Select(x => getSellPrice(x)).Sum();

            var anyOccupied = itemsToSellIndices.Any(x => getIsOccupied(x));

            // Occupied items block the sale without a notification; otherwise only a non-positive
            // total without needToSellAnyway fails, e.g. prices 0 and 0 give 0 and an error
            // notification, while 30 and 20 give an action worth 50.
            var action = anyOccupied || (totalPrice <= 0 && !needToSellAnyway) ? null : new SellRevertibleAction(totalPrice, itemsToSellIndices);

            if (action == null && !anyOccupied)
            {
                IInteriorDesignerTool.showErrorNotificationWithItem("interior_designer_cannot_be_sold", itemIndex);
            }

            return action;
        }

        /// <summary>
        /// Shows highlights on all items while for-sale mode is on and hides them when it turns
        /// off.
        /// </summary>
        private void ToggleForSaleModeState()
        {
            _currentForSaleModeState = !_currentForSaleModeState;
            showAllItemHighlights?.Invoke(_currentForSaleModeState);
        }
    }
}
