/*
 * Builds the item tools and fills the static hooks through which they and their revertible actions
 * reach items, always by their index in the items list. Buying, duplicating and packing each make
 * a new ItemController under buildingRoot and hand its index to the hand tool with a factory that
 * wraps the hand's placement action in the action to record. Cargo moves, sales, producer settings
 * and queue anchors write straight onto the ItemInstance through hooks. Outlines mark items that
 * are for sale and a box that is held over a cargo holder with room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.InputSystem;
using BigAmbitions.InteriorDesigner.Tools;
using BigAmbitions.Items;
using BigAmbitions.PlacementSystem;
using Helpers;
using UnityEngine;
using Placement = BigAmbitions.PlacementSystem.PlacementSystem;

namespace BigAmbitions.InteriorDesigner
{
    /// <summary>
    /// The item tools: moving items with the hand, buying, duplicating, packing and selling them,
    /// their cargo, producers, queues and security cameras. Each item's state is kept on its
    /// ItemInstance, and what it is on its Item.
    /// </summary>
    public partial class InteriorDesignerController
    {
        private const string BoxItemName = "Box";
        /// <summary>
        /// Passed to showErrorNotification, which in this controller only logs it as a warning.
        /// </summary>
        private const string NotEnoughMoneyErrorKey = "interior_designer_not_enough_money";
        /// <summary>
        /// Outline for items that the hand tool marks and for a box held over a holder with room.
        /// </summary>
        private static readonly Color32 BlueColor = new Color32(0, 0, 255, 255);
        /// <summary>
        /// Outline for items flagged for sale.
        /// </summary>
        private static readonly Color32 ForSaleColor = new Color32(255, 200, 0, 255);

        /// <summary>
        /// The items sold while designing; they stay hidden, so undo can bring them back.
        /// </summary>
        public readonly List<int> soldItems = new List<int>();

        /// <summary>
        /// The item whose package, producer or queue overlay is open, or -1.
        /// </summary>
        public int PackageOverlayItemIndex { get; private set; } = -1;
        public int ProducerOverlayItemIndex { get; private set; } = -1;
        public int QueueOverlayItemIndex { get; private set; } = -1;

        /// <summary>
        /// One instance is kept, so SetBoxOverCargoHolderOutline removes exactly the behaviour it
        /// added.
        /// </summary>
        private PlacementOutlineAltBehavior _boxOverCargoHolderOutline;

        /// <summary>
        /// The lambdas close over this controller, so they read items, balance and the overlay
        /// indices when called, not when the tool is built.
        /// </summary>
        private void CreateItemTools()
        {
            _tools[ToolName.Hand] = new HandTool
            {
                canPlaceItem = Placement.CanPlaceItem,
                tryToStartItemPlacement = index =>
                {
                    // Always reports success; the placement system gets the item's controller
                    // itself.
                    Placement.StartPlacingItem(items[index]);
                    return true;
                },
                stopItemPlacement = Placement.StopPlacingItem,
                getAttachmentPointOfItemAtIndex = index => (IndexOf(items[index].GetParentPlaceableItem()), items[index].GetParentAttachmentPoint()),
                getAttachmentPointOfItemBeingMoved = () => (IndexOf(Placement.lastParentItem), Placement.lastAttachmentPoint),
                destroyItem = index => Destroy(items[index].gameObject),
                isItemBox = index => IsBox(Instance(index)),
                getCargoInstanceFromBox = index => Instance(index).cargo.FirstOrDefault(),
                hasCapacity = (index, isVehicle) => Room(Instance(index)) > 0,
                sellItem = index => ((SellTool)_tools[ToolName.Sell]).SellItem(index),
                setOutline = (index, isVehicle, outline) => SetOutline(items[index], outline, BlueColor),
                setPlacementAltBehavior = SetBoxOverCargoHolderOutline
            };
            // A box held over a cargo holder with room is not misplaced: its cargo would go in.
            _boxOverCargoHolderOutline = new PlacementOutlineAltBehavior
            {
                predicate = (moved, overlapping) => IsBox(moved.GetItemInstance()) && overlapping != null &&
                                                    overlapping.GetComponentInParent<ItemController>() is ItemController holder &&
                                                    Room(holder.GetItemInstance()) > 0,
                onPlacementInvalid = (moved, overlapping) => moved.Outline(BlueColor)
            };

            _tools[ToolName.Furniture] = new FurnitureTool
            {
                moveItemWithHandTool = index => MoveItemAndReturn(index, ToolName.Furniture),
                isInPlacementMode = () => Placement.IsInPlacementMode
            };
            // SpecialBehavior is bound to LeftShift, and this reads nothing while that action is
            // consumed.
            _tools[ToolName.Duplicate] = new DuplicateTool
            {
                duplicateItem = DuplicateItem,
                isHoldingShift = () => InputActionHelper.Pressing(PlayerAction.SpecialBehavior)
            };
            _tools[ToolName.Package] = new PackageTool
            {
                moveItemWithHandTool = index => MoveItemAndReturn(index, ToolName.Package),
                packItem = PackItem,
                openPackageOverlay = (index, isVehicle) => PackageOverlayItemIndex = index,
                closePackageOverlay = () => PackageOverlayItemIndex = -1,
                isInPlacementMode = () => Placement.IsInPlacementMode,
                isCargoHolder = index => Instance(index).ItemCached.cargoCapacity > 0,
                // An item that carries others or holds cargo would leave them behind.
                canBePacked = index => !IsBox(Instance(index)) && Instance(index).cargo.Count == 0 &&
                                       items[index].GetChildPlaceableItems().Length == 0,
                isBox = index => IsBox(Instance(index)),
                hasCargoInstances = (index, isVehicle) => IsItemIndexValid(index) && Instance(index).cargo.Count > 0
            };
            _tools[ToolName.Sell] = new SellTool
            {
                // No character uses items here, and every item is sold for its price.
                getIsOccupied = index => false,
                sellableDespitePrice = index => false,
                getItemsToSellIndices = ItemWithStack,
                getSellPrice = index => Instance(index).ItemCached.price,
                isInDevMode = () => isDeveloperMode,
                isInBlueprintCreator = () => isBlueprintCreatorMode,
                toggleItemForSale = ToggleItemForSale,
                showAllItemHighlights = ShowForSaleHighlights
            };
            // Only items whose data marks them as producers show in this tool; the overlay counts
            // as open while its index is 0 or more.
            _tools[ToolName.Producer] = new ProducerTool
            {
                showInTool = index => Instance(index).ItemCached.isProducer,
                openProducerOverlay = index => ProducerOverlayItemIndex = index,
                closeProducerOverlay = () => ProducerOverlayItemIndex = -1,
                isOverlayOpen = () => ProducerOverlayItemIndex >= 0
            };
            // A click appends a ground point and interact drops the last anchor; both report the
            // old and new lists to QueueTool.OnQueueChanged.
            _tools[ToolName.Queue] = new QueueTool
            {
                itemHasQueue = index => Instance(index).ItemCached.queueAnchors.Count > 0,
                getEditingItemIndex = () => QueueOverlayItemIndex,
                openQueueOverlay = index => QueueOverlayItemIndex = index,
                closeQueueOverlay = () => QueueOverlayItemIndex = -1,
                isOverlayOpen = () => QueueOverlayItemIndex >= 0,
                performQueueClick = AddQueueAnchor,
                interactQueueClick = RemoveLastQueueAnchor
            };
            _tools[ToolName.Security] = new SecurityTool
            {
                getSecurityItems = () => items.Where(x => x != null && x.GetItemInstance().ItemCached.isSecurityCamera).Select(x => x.gameObject).ToList(),
                getSelectedCameraIndex = () =>
                {
                    int index = GetSelectedItemControllerIndex();
                    // -1 unless the item under the cursor is a security camera.
                    return index >= 0 && Instance(index).ItemCached.isSecurityCamera ? index : -1;
                },
                startMovingCamera = index => Tools.IInteriorDesignerTool.moveItemWithHandTool(index, null, null)
            };
        }

        /// <summary>
        /// The hooks are static, so setting them here sets them for every tool and action, and the
        /// last controller to run Start decides them.
        /// </summary>
        private void SetItemHooks()
        {
            // This project has no vehicles.
            Tools.IInteriorDesignerTool.getSelectedVehicleControllerIndex = () => -1;
            Tools.IInteriorDesignerTool.moveItemWithHandTool = MoveItemWithHandTool;
            // The two position hooks differ only in whether the placement system animates the
            // move.
            Tools.IInteriorDesignerTool.setPositionRotationAndAttachment = (index, position, rotation, yRotation, parentIndex, attachmentPoint) =>
                SetItemPosition(index, position, rotation, yRotation, parentIndex, attachmentPoint, true);
            Tools.IInteriorDesignerTool.setPositionRotationAndAttachmentWithoutAnimation = (index, position, rotation, yRotation, parentIndex, attachmentPoint) =>
                SetItemPosition(index, position, rotation, yRotation, parentIndex, attachmentPoint, false);

            // Removes the whole entry at that position, all of its units, whatever isVehicle says.
            PackageRevertibleAction.discardCargo = (index, cargoIndex, isVehicle) => Instance(index).cargo.RemoveAt(cargoIndex);
            // The single-instance variant does exactly the same.
            PackageRevertibleAction.discardCargoSingleCargoInstance = PackageRevertibleAction.discardCargo;
            // Inserts at the given position, so an entry removed by discardCargo goes back into
            // its old place in the order.
            PackageRevertibleAction.addCargo = (index, cargoIndex, isVehicle, cargo) => Instance(index).cargo.Insert(cargoIndex, cargo);
            PackageRevertibleAction.addSingleCargo = AddSingleCargo;
            PackageRevertibleAction.discardSingleCargo = DiscardSingleCargo;
            PackageRevertibleAction.moveCargo = MoveCargo;
            // Allowed only into a holder whose cargo is all of that item; an empty holder always
            // allows it, since All is true on an empty list.
            PackageRevertibleAction.allowMove = (index, itemName) => Instance(index).cargo.All(x => x.itemName == itemName);
            PackageRevertibleAction.hideBoxIfEmpty = HideBoxIfEmpty;
            PackageRevertibleAction.removeFromParentStackedItems = RemoveFromParentStackedItems;
            PackageRevertibleAction.closeOverlayIfSelected = index =>
            {
                if (PackageOverlayItemIndex == index) PackageOverlayItemIndex = -1;
            };
            // Plays no sound in this controller.
            PackagePackItemRevertibleAction.playPlaceSfx = index => { };

            SellRevertibleAction.getAttachmentIndex = GetAttachmentIndex;
            SellRevertibleAction.hideItems = HideSoldItems;
            // AddRange does not skip duplicates, so an index sold twice is listed twice.
            SellRevertibleAction.addToSoldList = indices => soldItems.AddRange(indices);
            // Removes every listed index, duplicates included.
            SellRevertibleAction.removeFromSoldList = indices => soldItems.RemoveAll(indices.Contains);

            // The producer hooks only write the values they are given onto the instance.
            ProducerDropdownRevertibleAction.setStockOption = (index, itemName) => Instance(index).stockItemName = itemName;
            ProducerWorldTextRevertibleAction.setWorldSpaceText = (index, text) => Instance(index).worldText = text;
            ProducerFactoryMachineRevertibleAction.setFactoryMachineOption = (index, recipeId, workstationType) =>
            {
                Instance(index).recipeId = recipeId;
                Instance(index).workstationType = workstationType;
            };
            QueueRevertibleAction.setQueueAnchors = (index, anchors) =>
            {
                // The list is stored as given, not copied, and the hook always reports success.
                Instance(index).queueAnchors = anchors;
                return true;
            };
        }

        /// <summary>
        /// What the furniture shop does: a new item of that name at the origin, so that cancelling
        /// its placement destroys it, placed with the hand tool and paid for when placed. Without
        /// the money for it, nothing is made.
        /// </summary>
        public void BuyItem(string itemName)
        {
            // The price comes from the item data by name, before any object is made.
            float price = ItemsGetter.GetByName(itemName).price;
            if (!CanAfford(price))
            {
                return;
            }

            int index = CreateItem(itemName);
            // The factory receives the hand tool's own action, so the recorded action carries both
            // the price and the placement.
            Tools.IInteriorDesignerTool.moveItemWithHandTool(index, hand => new FurnitureRevertibleAction(index, price, hand), null);
        }

        /// <summary>
        /// A new item of the shipped data at the origin of the building, built as the building's
        /// items are: a unit box collider on the items' layer.
        /// </summary>
        private int CreateItem(string itemName)
        {
            // Kept inactive while the collider and ItemController are added, so Unity runs any
            // Awake or OnEnable of ItemController only after itemName is set.
            var go = new GameObject(itemName) { layer = LayerHelper.InteractiveItemsLayerIndex };
            go.SetActive(false);
            go.transform.SetParent(buildingRoot);
            go.transform.position = Vector3.zero;
            // A unit box raised by half its height, so it spans from the object's origin up to 1.
            go.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
            var item = go.AddComponent<ItemController>();
            item.itemName = itemName;
            go.SetActive(true);
            // The new item goes at the end of items, so its index is the old count.
            return AddItem(item);
        }

        private void MoveItemWithHandTool(int index, Func<HandRevertibleAction, IRevertibleAction> alternativeRevertibleAction, Action onCancelPlacement)
        {
            SelectTool(ToolName.Hand);
            var hand = (HandTool)_tools[ToolName.Hand];
            // Overwritten on every call, so passing null clears a factory left over from an
            // earlier buy or duplicate.
            hand.alternativeRevertibleAction = alternativeRevertibleAction;
            hand.SelectItem(index, onCancelPlacement);
        }

        /// <summary>
        /// Picks the item up with the hand tool; the tool comes back once it is placed.
        /// </summary>
        private void MoveItemAndReturn(int index, ToolName toolName)
        {
            // Set before the pick-up, so Execute opens that tool once the placement action has
            // run.
            Tools.IInteriorDesignerTool.toolToOpenAfterUsage = toolName;
            MoveItemWithHandTool(index, null, null);
        }

        private void SetItemPosition(int index, Vector3 position, SerializableQuaternion rotation, float yRotation, int parentIndex,
            AttachmentPoint attachmentPoint, bool animate)
        {
            Placement.SetItemPosition(items[index], position, rotation, yRotation, parentIndex < 0 ? null : items[parentIndex],
                attachmentPoint, animate);
        }

        /// <summary>
        /// A copy at the origin, with copies of the items stacked on it when asked, placed with the
        /// hand tool and paid for when placed. Without the money for it, nothing is made.
        /// </summary>
        private bool DuplicateItem(int index, bool withStackedItems)
        {
            // GetComponentsInChildren skips inactive objects, so hidden (sold) stacked items are
            // neither priced nor copied into the list.
            ItemController[] originals = withStackedItems ? items[index].GetComponentsInChildren<ItemController>() : new[] { items[index] };
            // The price is the sum over originals: a table at 100 carrying two lamps at 25 costs
            // 150.
            float price = originals.Sum(x => x.GetItemInstance().ItemCached.price);
            if (!CanAfford(price))
            {
                return false;
            }

            ItemController copy = Instantiate(items[index], Vector3.zero, items[index].transform.rotation, buildingRoot);
            if (!withStackedItems)
            {
                // DestroyImmediate rather than Destroy, so the stacked copies are gone before
                // GetComponentsInChildren collects the copies below.
                foreach (IPlaceableItem child in copy.GetChildPlaceableItems())
                {
                    DestroyImmediate(child.GetTransform().gameObject);
                }
            }

            // Originals and copies come from matching hierarchies in the same order, so copies[i]
            // is the copy of originals[i]; without stacked items each array holds one item.
            ItemController[] copies = copy.GetComponentsInChildren<ItemController>();
            int copyIndex = AddItem(copy);
            // The root copy is added first, then each stacked copy in hierarchy order.
            int[] childIndices = copies.Where(x => x != copy).Select(AddItem).ToArray();
            // Each copy shows its original's colours, and each stacked copy is recorded on its parent.
            for (int i = 0; i < copies.Length; i++)
            {
                // Colours are copied entry by entry, so changing a copy does not change its
                // original's list.
                copies[i].GetItemInstance().customColors = originals[i].GetItemInstance().customColors.Select(x => x.Copy()).ToList();
            }
            foreach (int childIndex in childIndices)
            {
                // Each stacked copy is recorded on its copied parent with its own id and its
                // position in the parent's attachment points.
                items[childIndex].GetParentPlaceableItem().GetItemInstance().stackedItems.Add(new AttachableChild
                    { attachmentIndex = GetAttachmentIndex(childIndex), childId = Instance(childIndex).id, childItemName = Instance(childIndex).itemName });
            }
            Tools.IInteriorDesignerTool.moveItemWithHandTool(copyIndex, hand => new DuplicateRevertibleAction(copyIndex, childIndices, price, hand), null);
            // True means the copy was made and handed to the hand tool.
            return true;
        }

        /// <summary>
        /// A new box holding the item, placed with the hand tool; placing it puts the item away.
        /// </summary>
        private void PackItem(int index)
        {
            ItemInstance packed = Instance(index);
            int boxIndex = CreateItem(BoxItemName);
            // One unit at the item's price, with its colours copied, and the flag that AddCargo
            // passes on as paid set to true.
            var cargo = new CargoInstance(packed.itemName, 1, packed.ItemCached.price, true, packed.customColors.Select(x => x.Copy()).ToList());
            // The box holds the cargo before it is placed; the packed item itself is left alone
            // here and only passed to the revertible action.
            Instance(boxIndex).cargo.Add(cargo);
            Tools.IInteriorDesignerTool.moveItemWithHandTool(boxIndex, hand => new PackagePackItemRevertibleAction(index, cargo, boxIndex, hand), null);
        }

        /// <summary>
        /// Moves up to amount units of the item from one holder to the other, at most what the
        /// target has room for unless an earlier move is being undone; says how many moved.
        /// </summary>
        private (bool, int) MoveCargo(int fromIndex, bool fromVehicle, int toIndex, bool toVehicle, string itemName, int amount, bool isUndo)
        {
            List<CargoInstance> source = Instance(fromIndex).cargo;
            // On undo the full amount moves back without checking room. For amount 8 and room 5
            // the limit is 5; entries of 3 and 4 give 3 and then 2, leaving 2 in the second entry.
            int limit = isUndo ? amount : Math.Min(amount, Room(Instance(toIndex)));
            int moved = 0;
            // ToList takes a snapshot, so removing emptied entries does not disturb the loop.
            foreach (CargoInstance cargo in source.Where(x => x.itemName == itemName).ToList())
            {
                int part = Math.Min(limit - moved, cargo.amount);
                if (part == 0)
                {
                    // Stops once limit units have moved.
                    break;
                }

                cargo.amount -= part;
                if (cargo.amount == 0)
                {
                    source.Remove(cargo);
                }
                // AddCargo merges into an entry of the same item in the target if there is one.
                AddCargo(Instance(toIndex).cargo, cargo, part);
                moved += part;
            }

            // Succeeds only if at least one unit moved.
            return (moved > 0, moved);
        }

        /// <summary>
        /// Adds units like the given cargo to the same item's cargo in the list, or as new cargo.
        /// </summary>
        private static void AddCargo(List<CargoInstance> target, CargoInstance like, int amount)
        {
            // Only the amount of a matching entry rises, so the added units take on that entry's
            // price, paid flag and colours.
            CargoInstance same = target.FirstOrDefault(x => x.itemName == like.itemName);
            if (same != null)
            {
                same.amount += amount;
                return;
            }

            // A new entry copies the price, the paid flag and the colours, and the colours may be
            // null.
            target.Add(new CargoInstance(like.itemName, amount, like.pricePerUnit, like.paid, like.customColors?.Select(x => x.Copy()).ToList()));
        }

        private void AddSingleCargo(int index, int cargoIndex, bool isVehicle, CargoInstance cargo)
        {
            List<CargoInstance> held = Instance(index).cargo;
            // Merges only with the entry at exactly that position if it holds the same item;
            // otherwise inserts there, and a position equal to the count appends.
            if (cargoIndex < held.Count && held[cargoIndex].itemName == cargo.itemName)
            {
                held[cargoIndex].amount += cargo.amount;
            }
            else
            {
                held.Insert(cargoIndex, cargo);
            }
        }

        private void DiscardSingleCargo(int index, int cargoIndex, bool isVehicle)
        {
            List<CargoInstance> held = Instance(index).cargo;
            // Takes one unit and drops the entry when none are left: an amount of 1 becomes 0 and
            // the entry is removed.
            if (--held[cargoIndex].amount == 0)
            {
                held.RemoveAt(cargoIndex);
            }
        }

        /// <summary>
        /// Hides a box that holds nothing any more, or shows a box again.
        /// </summary>
        private void HideBoxIfEmpty(int index, bool hide, bool animate)
        {
            // Only boxes change; showing always goes through, while hiding needs the box to have
            // no cargo left.
            if (IsBox(Instance(index)) && (!hide || Instance(index).cargo.Count == 0))
            {
                // This controller's hideCreatedItem only switches the object's active state,
                // ignoring the last two arguments.
                Tools.IInteriorDesignerTool.hideCreatedItem(index, hide, false, animate);
            }
        }

        private void RemoveFromParentStackedItems(int index)
        {
            // The parent's record is dropped first, while GetParentPlaceableItem still finds the
            // parent, and only then is the item detached.
            items[index].GetParentPlaceableItem()?.GetItemInstance().stackedItems.RemoveAll(x => x.childId == Instance(index).id);
            items[index].RemoveFromParentPlaceableItem();
        }

        /// <summary>
        /// The item and, in turn, the items shown stacked on it.
        /// </summary>
        private int[] ItemWithStack(int index)
        {
            // Depth first, each parent before its children: a table holding a tray with a cup
            // gives [table, tray, cup]. Inactive children and everything on them are left out.
            return items[index].GetChildPlaceableItems()
                .Where(x => x.GetTransform().gameObject.activeSelf)
                .SelectMany(x => ItemWithStack(IndexOf(x)))
                .Prepend(index)
                .ToArray();
        }

        /// <summary>
        /// Which of its parent's attachment points the item is on, as its parent records it, or -1.
        /// </summary>
        private int GetAttachmentIndex(int index)
        {
            // A missing attachment point converts to false, which gives -1.
            AttachmentPoint attachmentPoint = items[index].GetParentAttachmentPoint();
            return attachmentPoint
                ? Array.IndexOf(items[index].GetParentPlaceableItem().GetAvailableAttachmentPoints().ToArray(), attachmentPoint)
                : -1;
        }

        /// <summary>
        /// Sold items are hidden where they are and leave their parent's record; shown again, they
        /// are recorded on the same attachment point.
        /// </summary>
        private void HideSoldItems(int[] indices, int[] attachmentIndices, bool hide)
        {
            // attachmentIndices[i] belongs to indices[i], so the two arrays run in parallel.
            for (int i = 0; i < indices.Length; i++)
            {
                ItemInstance instance = Instance(indices[i]);
                // The hidden item stays attached to its parent, so showing it again finds the same
                // parent to record it on.
                List<AttachableChild> parentRecords = items[indices[i]].GetParentPlaceableItem()?.GetItemInstance().stackedItems;
                if (hide)
                {
                    parentRecords?.RemoveAll(x => x.childId == instance.id);
                }
                else
                {
                    parentRecords?.Add(new AttachableChild { attachmentIndex = attachmentIndices[i], childId = instance.id, childItemName = instance.itemName });
                }

                // Once inactive, the item is skipped by ItemWithStack and GetComponentsInChildren.
                items[indices[i]].gameObject.SetActive(!hide);
            }
        }

        private void ToggleItemForSale(int index)
        {
            // Flips the flag and sets or removes the outline to match.
            Instance(index).forSale = !Instance(index).forSale;
            SetOutline(items[index], Instance(index).forSale, ForSaleColor);
        }

        private void ShowForSaleHighlights(bool show)
        {
            // Only items flagged for sale change; hiding removes their outline whatever colour it
            // had.
            foreach (ItemController item in items.Where(x => x != null && x.GetItemInstance().forSale))
            {
                SetOutline(item, show, ForSaleColor);
            }
        }

        /// <summary>
        /// The queue's anchors as they stand: the player's, or else the item's own.
        /// </summary>
        private List<Vector3> QueueAnchors(int index)
        {
            List<Vector3> anchors = Instance(index).queueAnchors;
            // Player anchors are world points; the data's anchors are local and are turned into
            // world points with the item's current transform. An empty player list falls back to
            // the item's own anchors.
            return anchors.Count > 0 ? anchors : Instance(index).ItemCached.queueAnchors.Select(x => items[index].transform.TransformPoint(x)).ToList();
        }

        private void AddQueueAnchor()
        {
            // Does nothing without an open queue overlay, or when the cursor ray hits no ground
            // within range.
            if (QueueOverlayItemIndex < 0 || !RaycastFromMouse(LayerHelper.groundLayerMask, out RaycastHit hit))
            {
                return;
            }

            List<Vector3> anchors = QueueAnchors(QueueOverlayItemIndex);
            // Appending makes a new list, so the old list is passed on unchanged beside the new
            // one.
            QueueTool.OnQueueChanged(QueueOverlayItemIndex, anchors, anchors.Append(hit.point).ToList());
        }

        private void RemoveLastQueueAnchor()
        {
            if (QueueOverlayItemIndex < 0)
            {
                return;
            }

            List<Vector3> anchors = QueueAnchors(QueueOverlayItemIndex);
            // With the default anchors in use, the first removal stores them minus the last one as
            // the player's list; with no anchors, Take(-1) gives an empty list.
            QueueTool.OnQueueChanged(QueueOverlayItemIndex, anchors, anchors.Take(anchors.Count - 1).ToList());
        }

        private void SetBoxOverCargoHolderOutline(bool add)
        {
            if (add)
            {
                Placement.AddAltBehavior(_boxOverCargoHolderOutline);
            }
            else
            {
                Placement.RemoveAltBehavior(_boxOverCargoHolderOutline);
            }
        }

        private static void SetOutline(ItemController item, bool outline, Color32 color)
        {
            if (outline)
            {
                item.Outline(color);
            }
            else
            {
                item.RemoveOutline();
            }
        }

        private bool CanAfford(float price)
        {
            // Strictly less fails, so a balance of 50 affords a price of 50. This only checks, and
            // the balance is not changed here.
            if (balance < price)
            {
                Tools.IInteriorDesignerTool.showErrorNotification(NotEnoughMoneyErrorKey);
                return false;
            }

            return true;
        }

        private ItemInstance Instance(int index) => items[index].GetItemInstance();

        /// <summary>
        /// -1 for null or for a placeable item that is not an ItemController.
        /// </summary>
        private int IndexOf(IPlaceableItem item) => item is ItemController itemController ? items.IndexOf(itemController) : -1;

        /// <summary>
        /// The type is a set of flags; any item with the Box bit counts, whatever other bits it
        /// has.
        /// </summary>
        private static bool IsBox(ItemInstance instance) => (instance.ItemCached.type & ItemType.Box) != 0;

        /// <summary>
        /// Free units: capacity 20 holding 5 and 7 gives 8. Undo moves ignore room, so the result
        /// can go below zero.
        /// </summary>
        private static int Room(ItemInstance holder) => holder.ItemCached.cargoCapacity - holder.cargo.Sum(x => x.amount);
    }
}
