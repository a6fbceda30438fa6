/*
 * Drives the interior designer through DesignerScene the way a player would: clicking, hovering,
 * pressing keys and choosing tool buttons. After each step it checks item positions, balance,
 * cargo, outlines and overlay indices. Nearly every scenario also presses Z to undo and Y to redo,
 * so each player action must land as exactly one revertible step. After an undo or redo that
 * starts an animated move, Step waits 50 frames before positions are read. Items are addressed by
 * their place in Controller.items, which follows creation order, and several actions and overlay
 * indices take that place as their argument. The undo checks show that the balance starts at 1000.
 */
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.InteriorDesigner;
using BigAmbitions.InteriorDesigner.Tools;
using BigAmbitions.Items;
using BigAmbitions.PlacementSystem;
using UnityEngine;
using Example;
using Xunit;
using static Example.DesignerScene;
using static Game.Tests.Logs;
using IInteriorDesignerTool = BigAmbitions.InteriorDesigner.Tools.IInteriorDesignerTool;

namespace Game.Tests
{
    public class DesignerItemsTests
    {
        /// <summary>
        /// xUnit builds a fresh class instance for each [Fact], so every test gets its own
        /// DesignerScene and Controller.
        /// </summary>
        private readonly DesignerScene scene = new DesignerScene();

        private InteriorDesignerController Controller => scene.Controller;

        /// <summary>
        /// Aims half a metre above an item's origin, so a click or hover lands on its body rather
        /// than on the floor at its base.
        /// </summary>
        private static Vector3 Body(Component item) => item.transform.position + Vector3.up * 0.5f;

        /// <summary>
        /// Positions count as equal within a millimetre, which allows for float drift after
        /// animated moves.
        /// </summary>
        private static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 1e-3f;

        /// <summary>
        /// Sums every cargo entry with that name, because Hold appends a separate entry rather than
        /// topping one up; for example, entries of 5 and 3 give 8.
        /// </summary>
        private static int Held(ItemController holder, string itemName) =>
            holder.GetItemInstance().cargo.Where(x => x.itemName == itemName).Sum(x => x.amount);

        /// <summary>
        /// Appends a new CargoInstance directly to the item's cargo list to set up a test, without
        /// going through any designer action.
        /// </summary>
        private static void Hold(ItemController holder, string itemName, int amount) =>
            holder.GetItemInstance().cargo.Add(new CargoInstance(itemName, amount, 1f, true, null));

        /// Undo or redo, and the animated move it starts.
        private void Step(KeyCode key)
        {
            scene.Key(key);
            // Fifty frames let the undo or redo animation finish before positions are read; steps
            // that change only numbers or cargo use scene.Key alone.
            Player.Frame(50);
        }

        /// <summary>
        /// Runs an action the way the overlays do from code; the tests then expect Z and Y to undo
        /// and redo it like any click.
        /// </summary>
        private static void Execute(IRevertibleAction action) => IInteriorDesignerTool.executeActionThroughCode(action);

        [Fact]
        public void HandMovesCancelsSellsAndEmptiesABoxIntoAShelfAsFarAsItHasRoom()
        {
            ItemController chair = scene.Item("Chair", new Vector3(-2f, 0f, 0f));
            scene.ClickButton(ToolName.Hand);
            // With the hand tool, a click on an item picks it up into placement mode, and the next
            // click on the floor puts it down there.
            scene.Click(Body(chair));
            Assert.True(PlacementSystem.IsInPlacementMode);
            scene.Click(new Vector3(1f, 0f, 1f));
            Assert.False(PlacementSystem.IsInPlacementMode);
            Assert.True(Near(new Vector3(1f, 0f, 1f), chair.transform.position));
            Step(KeyCode.Z);
            Assert.True(Near(new Vector3(-2f, 0f, 0f), chair.transform.position));
            Step(KeyCode.Y);
            // After redo, the saved ItemInstance position also matches, not only the transform.
            Assert.True(Near(new Vector3(1f, 0f, 1f), chair.GetItemInstance().position));

            // A move handed a cancel callback and then placed is not reported cancelled later.
            int cancelled = 0;
            // Index 0 is the chair; the next click puts it down where it already is, so this
            // callback must not fire on the later Escape.
            IInteriorDesignerTool.moveItemWithHandTool(0, null, () => cancelled++);
            scene.Click(new Vector3(1f, 0f, 1f));
            scene.Click(Body(chair));
            scene.Hover(new Vector3(0f, 0f, 1f));
            // Escape during a fresh hand move cancels it: the chair stays at its last spot and the
            // hand tool stays selected.
            scene.Key(KeyCode.Escape);
            Player.Frame(50);
            Assert.Equal(ToolName.Hand, Controller.CurrentToolName);
            Assert.True(Near(new Vector3(1f, 0f, 1f), chair.transform.position));
            Assert.Equal(0, cancelled);

            scene.Click(Body(chair));
            scene.Key(KeyCode.Delete);
            // Delete sells the held chair for 50, so 1000 + 50 = 1050; the chair is deactivated
            // rather than destroyed, so undo can bring back the same object.
            Assert.Equal(1050f, Controller.balance);
            Assert.False(chair.gameObject.activeSelf);
            Step(KeyCode.Z);
            Assert.Equal(1000f, Controller.balance);
            Assert.True(chair.gameObject.activeSelf);

            ItemController box = scene.Item("Box", new Vector3(-1f, 0f, -1.5f));
            ItemController shelf = scene.Item("Shelf", new Vector3(2.5f, 0f, 0f));
            // The box holds 5 and the shelf 17; the later numbers show the shelf holds at most 20
            // screws.
            Hold(box, "Screws", 5);
            Hold(shelf, "Screws", 17);
            scene.Click(Body(box));
            // Over the shelf, it and the box overlapping it are outlined blue, not red.
            scene.Hover(Body(shelf));
            var blue = new Color32(0, 0, 255, 255);
            Assert.Equal((blue, blue), (shelf.OutlineColor, box.OutlineColor));
            // Pressing and releasing over the shelf drops the held box onto it instead of placing
            // the box on the floor.
            scene.Press();
            scene.Release();
            // The shelf takes the 3 it has room for; the box keeps the rest, back where it was.
            Assert.Null(shelf.OutlineColor);
            // 5 + 17 = 22 is 2 more than the shelf's 20, so 3 move across and 2 stay in the box.
            Assert.Equal((2, 20), (Held(box, "Screws"), Held(shelf, "Screws")));
            Assert.True(box.gameObject.activeSelf);
            Assert.True(Near(new Vector3(-1f, 0f, -1.5f), box.transform.position));
            // One undo restores both counts; one redo repeats the transfer.
            Step(KeyCode.Z);
            Assert.Equal((5, 17), (Held(box, "Screws"), Held(shelf, "Screws")));
            Step(KeyCode.Y);
            Assert.Equal((2, 20), (Held(box, "Screws"), Held(shelf, "Screws")));
        }

        [Fact]
        public void BoughtItemIsPaidWhenPlacedRefundedOnUndoAndDestroyedOnCancel()
        {
            // Buying starts a hand placement of a new item appended to Controller.items; no money
            // changes hands until it is put down.
            Controller.BuyItem("Table");
            Assert.Equal(ToolName.Hand, Controller.CurrentToolName);
            ItemController table = Controller.items.Last();
            scene.Click(new Vector3(1f, 0f, 1f));
            // The table costs 120: 1000 − 120 = 880.
            Assert.Equal(880f, Controller.balance);
            Assert.True(Near(new Vector3(1f, 0f, 1f), table.transform.position));
            Step(KeyCode.Z);
            Assert.Equal(1000f, Controller.balance);
            // Undoing the placement refunds the table and hides it; redo charges again and shows
            // it.
            Assert.False(table.gameObject.activeSelf);
            Step(KeyCode.Y);
            Assert.Equal(880f, Controller.balance);
            Assert.True(table.gameObject.activeSelf);

            Controller.BuyItem("Chair");
            ItemController chair = Controller.items.Last();
            scene.Hover(new Vector3(-2f, 0f, 0f));
            // Escape before a bought item is placed destroys it and charges nothing.
            scene.Key(KeyCode.Escape);
            // Compared with == so that a destroyed Unity object counts as null, which Assert.Null
            // would not detect.
            Assert.True(chair == null);
            Assert.Equal(880f, Controller.balance);

            // Without the money, nothing is made.
            Controller.balance = 100f;
            int count = Controller.items.Count;
            // Log captures what the call writes; the refusal writes this localisation key and
            // creates no item or placement.
            Assert.Contains("interior_designer_not_enough_money", Log(() => Controller.BuyItem("Table")));
            Assert.Equal(count, Controller.items.Count);
            Assert.False(PlacementSystem.IsInPlacementMode);

            // The furniture tool picks an item up on a short click, not on a right drag; a left
            // click is measured from its own press.
            scene.ClickButton(ToolName.Furniture);
            scene.Hover(Body(table));
            // Button 1 is the right button; the 0.4 m drag before release must not count as a
            // pick-up.
            scene.Press(1);
            scene.Hover(Body(table) + Vector3.right * 0.4f);
            scene.Release(1);
            Assert.Equal(ToolName.Furniture, Controller.CurrentToolName);
            // This left click is short measured from its own press, even though the right press
            // happened elsewhere, so the table is picked up and the hand tool takes over.
            scene.Click(Body(table) + Vector3.right * 0.4f);
            Assert.Equal(ToolName.Hand, Controller.CurrentToolName);
            Assert.Same(table, PlacementSystem.CurrentPlaceableItemBeingPlaced);
        }

        [Fact]
        public void DuplicateWithItsStackIsPaidPlacedAndHiddenOnUndo()
        {
            // 2000 covers the duplicate with its drill (800) and the later bench on its own (500).
            Controller.balance = 2000f;
            ItemController bench = scene.Item("Workbench", new Vector3(-2f, 0f, 0f));
            scene.Stack("Drill", bench, new Vector3(0f, 1.01f, 0f));
            bench.GetItemInstance().customColors.Add(new CustomColor { channel = CustomColorChannel.Channel2, color = Color.red });
            scene.ClickButton(ToolName.Duplicate);
            // Holding left Shift while clicking duplicates the bench together with what is stacked
            // on it.
            Player.KeyDown(KeyCode.LeftShift);
            scene.Click(Body(bench));
            Player.KeyUp(KeyCode.LeftShift);
            // Bench 0 and drill 1 were made first, so the copies are appended as 2 and 3.
            ItemController copy = Controller.items[2];
            ItemController drillCopy = Controller.items[3];
            Assert.Same(copy, drillCopy.GetParentPlaceableItem());
            // The copy shows the original's colours, and its stack is recorded as placing would.
            CustomColor copiedColor = copy.GetItemInstance().customColors.Single();
            Assert.Equal((CustomColorChannel.Channel2, Color.red), (copiedColor.channel, copiedColor.color.color));
            // The colour entry is a new object, so editing the copy's colours leaves the bench's
            // colours unchanged.
            Assert.NotSame(bench.GetItemInstance().customColors[0], copiedColor);
            AttachableChild record = copy.GetItemInstance().stackedItems.Single();
            // The record uses attachment index 0 and the drill copy's own id, not the original
            // drill's id.
            Assert.Equal((0, drillCopy.GetItemInstance().id, "Drill"), (record.attachmentIndex, record.childId, record.childItemName));

            scene.Click(new Vector3(1f, 0f, 1f));
            // Payment happens on placement: 2000 − 800 = 1200, made up of the bench at 500 and the
            // drill at 300, as the later 1200 − 500 = 700 confirms.
            Assert.Equal(1200f, Controller.balance);
            // The drill copy keeps its 1.01 m height above the copy's new spot.
            Assert.True(Near(new Vector3(1f, 1.01f, 1f), drillCopy.transform.position));
            Step(KeyCode.Z);
            Assert.Equal(2000f, Controller.balance);
            // One undo hides both copies and refunds all 800.
            Assert.False(copy.gameObject.activeSelf || drillCopy.gameObject.activeSelf);
            Step(KeyCode.Y);
            Assert.Equal(1200f, Controller.balance);
            Assert.True(copy.gameObject.activeSelf && drillCopy.gameObject.activeSelf);

            // Without the special key the copy comes alone.
            scene.ClickButton(ToolName.Duplicate);
            scene.Click(Body(bench));
            scene.Click(new Vector3(1f, 0f, -2f));
            Assert.Equal(700f, Controller.balance);
            // The last item is the bench copy on its own and has no children.
            Assert.Empty(Controller.items.Last().GetChildPlaceableItems());

            // Without the money, nothing is made.
            Controller.balance = 100f;
            int count = Controller.items.Count;
            scene.ClickButton(ToolName.Duplicate);
            // With only 100 left, the click on the bench is refused before anything is made.
            Assert.Contains("interior_designer_not_enough_money", Log(() => scene.Click(Body(bench))));
            Assert.Equal(count, Controller.items.Count);
            Assert.False(PlacementSystem.IsInPlacementMode);
        }

        [Fact]
        public void PackageToolPacksAnItemIntoABoxAndOpensTheOverlayForHolders()
        {
            ItemController chair = scene.Item("Chair", new Vector3(-2f, 0f, 0f));
            ItemController shelf = scene.Item("Shelf", new Vector3(2.5f, 0f, 0f));
            scene.ClickButton(ToolName.Package);
            scene.Click(Body(shelf));
            // The shelf holds cargo, so clicking it opens the package overlay on its index, 1.
            Assert.Equal(1, Controller.PackageOverlayItemIndex);
            scene.Click(new Vector3(-1f, 0f, -2f));
            // A click on empty floor closes the overlay, setting the index back to −1.
            Assert.Equal(-1, Controller.PackageOverlayItemIndex);

            // A right click (button 1) packs the chair into a new box, items[2], holding one
            // Chair, and puts the box in the hand.
            scene.Click(Body(chair), 1);
            ItemController box = Controller.items[2];
            Assert.Equal(1, Held(box, "Chair"));
            scene.Click(new Vector3(1f, 0f, 1f));
            // Placing the box hides the packed chair.
            Assert.False(chair.gameObject.activeSelf);
            Assert.True(Near(new Vector3(1f, 0f, 1f), box.transform.position));
            // Undo unpacks, bringing the chair back and hiding the box; redo packs it again.
            Step(KeyCode.Z);
            Assert.True(chair.gameObject.activeSelf);
            Assert.False(box.gameObject.activeSelf);
            Step(KeyCode.Y);
            Assert.False(chair.gameObject.activeSelf);
            Assert.True(box.gameObject.activeSelf);
        }

        [Fact]
        public void CargoMovesAsFarAsThereIsRoomIsRefusedWhereNotAllowedAndIsPlacedOrSoldByTheUnit()
        {
            ItemController from = scene.Item("Shelf", new Vector3(-2f, 0f, 0f));
            ItemController to = scene.Item("Shelf", new Vector3(2.5f, 0f, 0f));
            ItemController chairs = scene.Item("Shelf", new Vector3(-1f, 0f, -2f));
            // Both screw shelves hold at most 20 screws; the third shelf holds chairs.
            Hold(from, "Screws", 10);
            Hold(to, "Screws", 15);
            Hold(chairs, "Chair", 2);

            // The target has room for 5; undo gives back those 5, not the 10 asked for.
            Execute(new PackageMoveRevertibleAction(0, 0, false, from.GetItemInstance().cargo[0], 1, false, false));
            Assert.Equal((5, 20), (Held(from, "Screws"), Held(to, "Screws")));
            scene.Key(KeyCode.Z);
            Assert.Equal((10, 15), (Held(from, "Screws"), Held(to, "Screws")));
            scene.Key(KeyCode.Y);
            Assert.Equal((5, 20), (Held(from, "Screws"), Held(to, "Screws")));

            // With 2 the target is the chairs shelf, which may not take screws, so a message is
            // logged and nothing moves.
            string log = Log(() => Execute(new PackageMoveRevertibleAction(0, 0, false, from.GetItemInstance().cargo[0], 2, false, false)));
            Assert.Contains("interiordesigner_package_cannot_store", log);
            Assert.Equal((5, 0), (Held(from, "Screws"), Held(chairs, "Screws")));

            // One chair taken out and placed, as the package overlay does it.
            ItemController unit = scene.Item("Chair", Vector3.zero);
            // The factory builds the place action for the hand move on items[3], the new Chair;
            // placing it takes one chair out of the shelf's cargo.
            IInteriorDesignerTool.moveItemWithHandTool(3, hand => new PackagePlaceRevertibleAction(2, 0, false, chairs.GetItemInstance().cargo[0], 3, hand), null);
            scene.Click(new Vector3(1f, 0f, 1f));
            Assert.Equal(1, Held(chairs, "Chair"));
            Assert.True(Near(new Vector3(1f, 0f, 1f), unit.transform.position));
            // Undo returns the chair to the shelf's cargo and hides the placed unit.
            Step(KeyCode.Z);
            Assert.Equal(2, Held(chairs, "Chair"));
            Assert.False(unit.gameObject.activeSelf);

            // Selling the 20 screws with 20f gives 1000 + 20 = 1020, and the entry is removed from
            // the cargo rather than left at zero.
            Execute(new PackageSellRevertibleAction(1, 0, false, to.GetItemInstance().cargo[0], 20f));
            Assert.Empty(to.GetItemInstance().cargo);
            Assert.Equal(1020f, Controller.balance);
            // Nothing moves on screen here, so Key alone is enough before checking the refund.
            scene.Key(KeyCode.Z);
            Assert.Equal(20, Held(to, "Screws"));
            Assert.Equal(1000f, Controller.balance);
        }

        [Fact]
        public void SellToolPricesTheStackSellsAndUndoRestoresTheItemOnItsAttachment()
        {
            ItemController bench = scene.Item("Workbench", new Vector3(-2f, 0f, 0f));
            // The two drills sit at attachment slots 0 and 1, as the undo record later shows.
            ItemController first = scene.Stack("Drill", bench, new Vector3(-0.6f, 1.01f, 0f));
            ItemController second = scene.Stack("Drill", bench, new Vector3(0.6f, 1.01f, 0f));
            ItemController box = scene.Item("Box", new Vector3(2.5f, 0f, 0f));
            scene.ClickButton(ToolName.Sell);
            // Hovering prices the whole stack: the bench at 500 plus two drills at 300 each is
            // 1100.
            Assert.Contains("Price: 1100", Log(() => scene.Hover(Body(bench))));
            Assert.True(scene.Overlay.activeSelf);
            // The box sells for nothing, so the bench's price goes away over it.
            scene.Hover(Body(box));
            Assert.False(scene.Overlay.activeSelf);

            // Clicking the second drill sells only that drill: 1000 + 300 = 1300.
            scene.Click(Body(second));
            Assert.Equal(1300f, Controller.balance);
            Assert.False(second.gameObject.activeSelf);
            // soldItems holds index 2, the second drill, given the item order bench, first,
            // second, box.
            Assert.Equal(new[] { 2 }, Controller.soldItems);
            // The bench's stack record keeps only the first drill.
            Assert.Equal(first.GetItemInstance().id, bench.GetItemInstance().stackedItems.Single().childId);
            scene.Key(KeyCode.Z);
            Assert.Equal(1000f, Controller.balance);
            Assert.True(second.gameObject.activeSelf);
            Assert.Empty(Controller.soldItems);
            AttachableChild record = bench.GetItemInstance().stackedItems.Last();
            // Undo puts the drill back on slot 1 and adds its record again at the end of the list.
            Assert.Equal((1, second.GetItemInstance().id), (record.attachmentIndex, record.childId));
            scene.Key(KeyCode.Y);
            Assert.Equal(1300f, Controller.balance);

            // The box sells for nothing, so the sell tool refuses it and the box stays active.
            Assert.Contains("interior_designer_cannot_be_sold", Log(() => scene.Click(Body(box))));
            Assert.True(box.gameObject.activeSelf);

            // The for-sale mode is for developers in the blueprint creator only.
            Controller.isBlueprintCreatorMode = true;
            // Left Alt switches the sell tool's for-sale mode; with blueprint mode alone, the
            // click marks nothing.
            scene.Key(KeyCode.LeftAlt);
            scene.Click(Body(box));
            Assert.False(box.GetItemInstance().forSale);
            Controller.isDeveloperMode = true;
            // With developer mode also on, the click marks the box for sale and outlines it
            // without selling it.
            scene.Key(KeyCode.LeftAlt);
            scene.Click(Body(box));
            Assert.True(box.GetItemInstance().forSale);
            Assert.NotNull(box.OutlineColor);
            Assert.True(box.gameObject.activeSelf);
        }

        [Fact]
        public void ProducerToolOpensForProducersAndTheirChangesApplyAndUndo()
        {
            ItemController chair = scene.Item("Chair", new Vector3(-2f, 0f, 0f));
            ItemController lathe = scene.Item("Lathe", new Vector3(2.5f, 0f, 0f));
            scene.ClickButton(ToolName.Producer);
            // The chair is not a producer, so a message is logged and the overlay stays closed at
            // −1.
            Assert.Contains("interior_designer_producer_not_a_producer", Log(() => scene.Click(Body(chair))));
            Assert.Equal(-1, Controller.ProducerOverlayItemIndex);
            scene.Click(Body(lathe));
            Assert.Equal(1, Controller.ProducerOverlayItemIndex);

            ItemInstance instance = lathe.GetItemInstance();
            Execute(new ProducerDropdownRevertibleAction(1, instance.stockItemName, "Screws"));
            Execute(new ProducerWorldTextRevertibleAction(1, instance.worldText, "Open"));
            // This one action sets both the recipe and the workstation type, so three actions
            // cover four fields.
            Execute(new ProducerFactoryMachineRevertibleAction(1, null, "TableRecipe", null, "Woodworking"));
            var applied = new[] { "Screws", "Open", "TableRecipe", "Woodworking" };
            string[] State() => new[] { instance.stockItemName, instance.worldText, instance.recipeId, instance.workstationType };
            Assert.Equal(applied, State());
            // Each undo reverts one action, so three undos clear all four fields and three redos
            // apply them again.
            for (int i = 0; i < 3; i++) scene.Key(KeyCode.Z);
            Assert.All(State(), Assert.Null);
            for (int i = 0; i < 3; i++) scene.Key(KeyCode.Y);
            Assert.Equal(applied, State());

            // Escape closes the overlay but keeps the producer tool selected.
            scene.Key(KeyCode.Escape);
            Assert.Equal(-1, Controller.ProducerOverlayItemIndex);
            Assert.Equal(ToolName.Producer, Controller.CurrentToolName);
        }

        [Fact]
        public void QueueToolAddsAndRemovesAnchorsButKeepsTwo()
        {
            ItemController chair = scene.Item("Chair", new Vector3(-2f, 0f, 0f));
            ItemController table = scene.Item("Table", new Vector3(1f, 0f, 1f));
            scene.ClickButton(ToolName.Queue);
            // The chair has no queue, so it is refused with a message.
            Assert.Contains("interior_designer_queue_item_has_no_queue", Log(() => scene.Click(Body(chair))));
            scene.Click(Body(table));
            Assert.Equal(1, Controller.QueueOverlayItemIndex);
            List<Vector3> Anchors() => table.GetItemInstance().queueAnchors;

            // The table starts with two anchors; a click adds a third at index 1, placed at (1, 0,
            // −1) rather than at the click point.
            scene.Click(new Vector3(-1.5f, 0f, -2f));
            Assert.Equal(3, Anchors().Count);
            Assert.True(Near(new Vector3(1f, 0f, -1f), Anchors()[1]));
            scene.Key(KeyCode.Z);
            Assert.Equal(2, Anchors().Count);
            scene.Key(KeyCode.Y);
            Assert.Equal(3, Anchors().Count);

            // Right clicks remove anchors; the second one is refused at two anchors and records no
            // step, because one undo brings back three.
            scene.Click(new Vector3(-1.5f, 0f, -2f), 1);
            Assert.Equal(2, Anchors().Count);
            scene.Click(new Vector3(-1.5f, 0f, -2f), 1);
            Assert.Equal(2, Anchors().Count);
            scene.Key(KeyCode.Z);
            Assert.Equal(3, Anchors().Count);
        }

        [Fact]
        public void SecurityToolShowsCoverageMovesACameraAndReopens()
        {
            ItemController camera = scene.Item("SecurityCamera", new Vector3(-2f, 2.5f, 0f));
            // A hidden child named CoverageRadiusIndicator under the camera; selecting the
            // security tool shows it.
            var coverage = new GameObject("CoverageRadiusIndicator");
            coverage.transform.SetParent(camera.transform);
            coverage.SetActive(false);
            scene.ClickButton(ToolName.Security);
            Assert.True(coverage.activeSelf);

            // Clicking the camera hands it to the hand tool and hides the coverage while it moves.
            scene.Click(Body(camera));
            Assert.Equal(ToolName.Hand, Controller.CurrentToolName);
            Assert.False(coverage.activeSelf);
            scene.Click(new Vector3(1f, 0f, 1f));
            // Only x and z follow the click, so the camera keeps its 2.5 m height; afterwards the
            // security tool returns with the coverage shown again.
            Assert.True(Near(new Vector3(1f, 2.5f, 1f), camera.transform.position));
            Assert.Equal(ToolName.Security, Controller.CurrentToolName);
            Assert.True(coverage.activeSelf);
            Step(KeyCode.Z);
            Assert.True(Near(new Vector3(-2f, 2.5f, 0f), camera.transform.position));
            Step(KeyCode.Y);
            Assert.True(Near(new Vector3(1f, 2.5f, 1f), camera.transform.position));
        }

        [Fact]
        public void APackedItemsBoxDroppedOnAShelfIsOneStepThatUndoesWhole()
        {
            ItemController chair = scene.Item("Chair", new Vector3(-2f, 0f, 0f));
            ItemController shelf = scene.Item("Shelf", new Vector3(2.5f, 0f, 0f));
            scene.ClickButton(ToolName.Package);
            // A right click with the package tool packs the chair into box items[2] and puts the
            // box in the hand.
            scene.Click(Body(chair), 1);
            ItemController box = Controller.items[2];
            // Dropping the box on the shelf moves its chair into the shelf and hides both the box
            // and the chair.
            scene.Click(Body(shelf));
            Assert.Equal(1, Held(shelf, "Chair"));
            Assert.False(chair.gameObject.activeSelf || box.gameObject.activeSelf);

            // One undo reverses both the packing and the storing: the chair is back, the box is
            // hidden, and the box holds its chair again.
            Step(KeyCode.Z);
            Assert.True(chair.gameObject.activeSelf);
            Assert.False(box.gameObject.activeSelf);
            Assert.Equal((0, 1), (Held(shelf, "Chair"), Held(box, "Chair")));
            Step(KeyCode.Y);
            Assert.Equal((1, 0), (Held(shelf, "Chair"), Held(box, "Chair")));
            Assert.False(chair.gameObject.activeSelf || box.gameObject.activeSelf);
        }

        [Fact]
        public void AnItemPutDownUnmovedForAChainedToolIsNoStepAndTheToolReturns()
        {
            ItemController table = scene.Item("Table", new Vector3(1f, 0f, 1f));
            scene.ClickButton(ToolName.Furniture);
            // A right click on the table with the furniture tool picks it up in the hand, chained
            // from the furniture tool.
            scene.Click(table.transform.position, 1);
            // Putting the table down at (0, 0, 1) is one step and returns to the furniture tool.
            scene.Click(new Vector3(0f, 0f, 1f));
            Assert.Equal(ToolName.Furniture, Controller.CurrentToolName);

            // The table is picked up again and put down on the same spot, which is no move and so
            // no step, yet the furniture tool still returns.
            scene.Click(new Vector3(0f, 0f, 1f), 1);
            Assert.Equal(ToolName.Hand, Controller.CurrentToolName);
            scene.Click(new Vector3(0f, 0f, 1f));
            Assert.Equal(ToolName.Furniture, Controller.CurrentToolName);
            Assert.False(PlacementSystem.IsInPlacementMode);
            // The one step is the first move.
            Step(KeyCode.Z);
            Assert.True(Near(new Vector3(1f, 0f, 1f), table.transform.position));

            // Reopening used the chained tool up: a purchase placed later stays with the hand.
            Controller.BuyItem("Chair");
            scene.Click(new Vector3(-2f, 0f, 0f));
            Assert.Equal(ToolName.Hand, Controller.CurrentToolName);
        }
    }
}
