/*
 * Drives the placement system end to end in a scene that the constructor builds: a camera looking
 * down at a ground box, a wall with a wall grid surface just in front of it, and a BuildingGrid
 * holding the hidden ground and wall grids. Player simulates input. Aim puts the cursor on the
 * screen point of a world position, and each Player.Frame lets the Designer's Update call
 * PlacementSystem.UpdateItemPosition, so a held item moves only when a frame runs. Most tests
 * start placing an item, move, click and tap keys, then stop placing, asserting on transforms,
 * outline colours, grid visibility and the saved item instance. The last two tests call
 * IsGroundPlacementValid directly, outside placement mode.
 */
using System.Linq;
using BigAmbitions.Items;
using BigAmbitions.PlacementSystem;
using Helpers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlacementTests
    {
        // The designer's part: it moves the item from Update, where the frame's input edges are seen.
        class Designer : MonoBehaviour
        {
            /// <summary>
            /// Outside placement mode frames still run, but nothing is moved.
            /// </summary>
            void Update()
            {
                if (PlacementSystem.IsInPlacementMode) PlacementSystem.UpdateItemPosition();
            }
        }

        /// <summary>
        /// Outline colours the tests expect: red on the held item when it overlaps another item,
        /// blue on an item offering a matching attachment point.
        /// </summary>
        static readonly Color32 Red = new Color32(255, 0, 0, 255);
        static readonly Color32 Blue = new Color32(0, 0, 255, 255);
        readonly Camera cam;
        readonly GameObject groundGrid;
        readonly GameObject wallGrid;

        /// <summary>
        /// xUnit creates a new instance for each test, so this scene setup runs before every test.
        /// </summary>
        public PlacementTests()
        {
            Player.Reset();
            Player.Start();
            // Spawned items refer to these by itemName. Rug is Embedded, Painting is wall mounted
            // and Box stacks on Machine points.
            ItemsGetter.OnItemsLoaded(new[]
            {
                Item("Chair"), Item("Table"), Item("Shelf"), Item("Rug", ItemType.Embedded),
                Item("Painting", wallMounted: true), Item("Box", stackType: AttachmentPointType.Machine)
            });
            // Placed ten up and ten back and tilted 45 degrees down, so it looks at the origin.
            // The MainCamera tag is what lets Camera.main find it.
            var camera = new GameObject("Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 10, -10);
            camera.transform.rotation = Quaternion.Euler(45, 0, 0);
            cam = camera.AddComponent<Camera>();
            PlacementSystem.mainCamera = Camera.main;
            // The ground's top lies at y 0 and spans -10 to 10 in x and z.
            Box("Ground", LayerHelper.GroundLayerIndex, new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
            // The wall is centred at z 5 and is 0.2 thick, so its face toward the camera is at z
            // 4.9. It is 10 wide and 3 high.
            Box("Wall", LayerHelper.WallsLayerIndex, new Vector3(0, 1.5f, 5), new Vector3(10, 3, 0.2f));
            groundGrid = new GameObject("GroundGrid");
            wallGrid = new GameObject("WallGrid");
            // Its up axis is the wall's outward normal (-z); it lies just in front of the wall.
            var surface = Box("WallGridSurface", LayerHelper.WallPlacementLayerIndex, new Vector3(0, 1.5f, 4.89f), new Vector3(10, 0.02f, 3));
            surface.tag = "WallGrid";
            // Turning -90 about x makes the box's 3-unit z extent run upright, from y 0 to 3.
            surface.transform.rotation = Quaternion.Euler(-90, 0, 0);
            surface.transform.SetParent(wallGrid.transform);
            // Both grids start hidden. The tests assert that StartPlacingItem shows the one that
            // matches the item and StopPlacingItem hides it again.
            groundGrid.SetActive(false);
            wallGrid.SetActive(false);
            // Kept inactive while its arrays are filled. Unity runs a component's Awake and
            // OnEnable only once its object is active, so those methods see the grids.
            var grid = new GameObject("BuildingGrid");
            grid.SetActive(false);
            var buildingGrid = grid.AddComponent<BuildingGrid>();
            buildingGrid.groundGrids = new[] { groundGrid };
            buildingGrid.wallGrids = new[] { wallGrid };
            grid.SetActive(true);
            new GameObject("Designer", typeof(Designer));
        }

        static Item Item(string name, ItemType type = ItemType.None, bool wallMounted = false, AttachmentPointType stackType = AttachmentPointType.None)
        {
            var item = ScriptableObject.CreateInstance<Item>();
            item.name = name;
            item.type = type;
            item.wallMounted = wallMounted;
            item.stackType = stackType;
            return item;
        }

        static GameObject Box(string name, int layer, Vector3 position, Vector3 size, Transform parent = null)
        {
            var go = new GameObject(name) { layer = layer };
            go.transform.SetParent(parent);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        // A unit box standing on its pivot, on the interactive items layer.
        static ItemController Spawn(string itemName, Vector3 position, float yaw = 0)
        {
            // Built inactive, so ItemController's Awake and OnEnable run only after the collider
            // and itemName are set.
            var go = new GameObject(itemName) { layer = LayerHelper.InteractiveItemsLayerIndex };
            go.SetActive(false);
            go.transform.position = position;
            go.transform.rotation = Quaternion.Euler(0, yaw, 0);
            var box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 0.5f, 0);
            var item = go.AddComponent<ItemController>();
            item.itemName = itemName;
            go.SetActive(true);
            return item;
        }

        static T Point<T>(ItemController item, AttachmentPointType type, Vector3 localPosition) where T : AttachmentPoint
        {
            // A flat 0.4 by 0.4 collider on the guiders layer, placed under the item at the given
            // local position; it snaps an attached item onto itself.
            var go = Box("Point", LayerHelper.GuidersLayerIndex, Vector3.zero, new Vector3(0.4f, 0.02f, 0.4f), item.transform);
            go.transform.localPosition = localPosition;
            var point = go.AddComponent<T>();
            point.AttachmentPointType = type;
            point.SnapPositionToAttachment = true;
            return point;
        }

        /// <summary>
        /// Only moves the cursor; the item follows on the next frame.
        /// </summary>
        void Aim(Vector3 world) => Player.SetMousePosition(cam.WorldToScreenPoint(world));

        void Move(Vector3 world)
        {
            Aim(world);
            Player.Frame();
        }

        /// <summary>
        /// Press, run one frame, release. The release gets no frame of its own, and the result is
        /// what CanPlaceItem reports right after.
        /// </summary>
        static bool Click()
        {
            Player.MouseDown(0);
            Player.Frame();
            Player.MouseUp(0);
            return PlacementSystem.CanPlaceItem();
        }

        /// <summary>
        /// Holds the key for exactly one frame.
        /// </summary>
        static void Tap(KeyCode key)
        {
            Player.KeyDown(key);
            Player.Frame();
            Player.KeyUp(key);
        }

        /// <summary>
        /// Positions must match within 0.001; Facing allows 0.1 degree.
        /// </summary>
        static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 1e-3f;

        static bool Facing(Component item, float yaw) => Quaternion.Angle(item.transform.rotation, Quaternion.Euler(0, yaw, 0)) < 0.1f;

        [Fact]
        public void GroundItemFollowsTheSnappedCursorIsOutlinedOverItemsAndIsSaved()
        {
            var chair = Spawn("Chair", Vector3.zero);
            var indicator = new GameObject("Indicator").AddComponent<GroundIndicator>();
            indicator.transform.SetParent(chair.transform);
            indicator.renderer = indicator.gameObject.AddComponent<MeshRenderer>();
            Spawn("Table", new Vector3(3, 0, 0));
            PlacementSystem.StartPlacingItem(chair);
            Assert.True(groundGrid.activeSelf);
            Assert.True(indicator.renderer.enabled);
            Assert.False(chair.GetColliders()[0].enabled);

            // Snapping works in half units: 1.3 rounds to 1.5 and 2.2 to 2.
            Move(new Vector3(1.3f, 0, 2.2f));
            Assert.True(Near(new Vector3(1.5f, 0, 2), chair.transform.position));
            // Holding Alt turns snapping off, so the same aim lands exactly on 1.3, 2.2.
            Player.KeyDown(KeyCode.LeftAlt);
            Move(new Vector3(1.3f, 0, 2.2f));
            Assert.True(Near(new Vector3(1.3f, 0, 2.2f), chair.transform.position));
            Player.KeyUp(KeyCode.LeftAlt);

            // At x 3.1 the chair overlaps the table at x 3, so it is outlined red and cannot be
            // placed.
            Move(new Vector3(3.1f, 0, 0.1f));
            Assert.Equal(Red, chair.OutlineColor);
            Assert.False(Click());
            // On clear ground the outline is removed and the click places.
            Move(new Vector3(-2, 0, -2));
            Assert.Null(chair.OutlineColor);
            Assert.True(Click());
            // A click dragged further than 1% of the screen height does not place.
            Player.SetMousePosition((Vector2)Input.mousePosition + new Vector2(0, 12));
            Assert.False(PlacementSystem.CanPlaceItem());

            // Saving writes the held position into the item instance. Stopping then restores the
            // collider, hides the grid and indicator, and resets the tag.
            PlacementSystem.SaveCurrentItemBeingMovedPosition();
            PlacementSystem.StopPlacingItem();
            Assert.True(Near(new Vector3(-2, 0, -2), chair.GetItemInstance().position));
            Assert.False(groundGrid.activeSelf || indicator.renderer.enabled);
            Assert.True(chair.GetColliders()[0].enabled);
            Assert.Equal("Untagged", chair.tag);
        }

        [Fact]
        public void BlockedFloorRaisesItsEventOnPlacing()
        {
            var chair = Spawn("Chair", Vector3.zero);
            // A thin floor patch on the ground layer, centred at (-4, 4) and marked as blocked. It
            // is set up inactive, so the element is configured before it is enabled.
            var floor = Box("Floor", LayerHelper.GroundLayerIndex, new Vector3(-4, 0.01f, 4), new Vector3(2, 0.02f, 2));
            floor.SetActive(false);
            var element = floor.AddComponent<InteriorElement>();
            element.elementRenderer = floor.AddComponent<MeshRenderer>();
            element.placementBlocked = true;
            floor.SetActive(true);
            int blocked = 0;
            PlacementSystem.onTriedToPlaceInBlockedArea = () => blocked++;
            PlacementSystem.StartPlacingItem(chair);

            // Only the failed click over the blocked floor raises the event; the later valid click
            // leaves the count at 1.
            Move(new Vector3(-4, 0.02f, 4));
            Assert.False(Click());
            Assert.Equal(1, blocked);
            Move(new Vector3(-1, 0, -1));
            Assert.True(Click());
            Assert.Equal(1, blocked);
            PlacementSystem.StopPlacingItem();
            // The handler lives on the static PlacementSystem, so it is cleared here to keep it
            // out of other tests.
            PlacementSystem.onTriedToPlaceInBlockedArea = null;
        }

        [Fact]
        public void SnapRotationTweensByTheStepAndWrapsPast360AndBelow0()
        {
            // Starts at 270, so the first turn crosses 360.
            var chair = Spawn("Chair", Vector3.zero, 270);
            PlacementSystem.StartPlacingItem(chair);
            Move(Vector3.zero);

            // R adds 90, so the stored rotation reads 360 while the tween runs. Once the tween
            // ends the chair faces 0, so the next R gives 90 rather than 450.
            Tap(KeyCode.R);
            Assert.Equal(360, chair.GetItemInstance().yRotation);
            // No placing while the tween runs.
            Assert.False(Click());
            // Six frames are enough here for the tween to finish.
            Player.Frame(6);
            Assert.True(Facing(chair, 0));
            Tap(KeyCode.R);
            Assert.Equal(90, chair.GetItemInstance().yRotation);

            // With Shift held, R turns the other way: 90 becomes 0, then 0 wraps below to 270.
            Player.KeyDown(KeyCode.LeftShift);
            Player.Frame(8);
            Tap(KeyCode.R);
            Player.Frame(8);
            Assert.Equal(0, chair.GetItemInstance().yRotation);
            Tap(KeyCode.R);
            Assert.Equal(270, chair.GetItemInstance().yRotation);
            Player.Frame(8);
            Assert.True(Facing(chair, 270));
            Player.KeyUp(KeyCode.LeftShift);

            // A right click turns it too, a right drag does not.
            Player.MouseDown(1);
            Player.Frame();
            Player.MouseUp(1);
            Player.Frame(8);
            Assert.Equal(360, chair.GetItemInstance().yRotation);
            // Here the cursor moves between press and release, so this is a drag and the rotation
            // stays 360.
            Player.MouseDown(1);
            Player.Frame();
            Aim(new Vector3(2, 0, 0));
            Player.MouseUp(1);
            Player.Frame(8);
            Assert.Equal(360, chair.GetItemInstance().yRotation);
            PlacementSystem.StopPlacingItem();
        }

        [Fact]
        public void RightDragWithFreePlacementAimsTheItemAndRevertPutsItBack()
        {
            var chair = Spawn("Chair", Vector3.zero);
            PlacementSystem.StartPlacingItem(chair);
            // Kept as the last ground hit, to check later where the cursor is put back.
            var hit = new Vector3(1.9f, 0, 2.1f);
            Move(hit);
            Assert.True(Near(new Vector3(2, 0, 2), chair.transform.position));

            // With Alt and the right button held, the item turns instead of moving. From (2, 2), a
            // cursor at x 5 lies along +x (yaw 90) and one at z -1 lies along -z (yaw 180); the
            // position stays.
            Player.KeyDown(KeyCode.LeftAlt);
            Player.MouseDown(1);
            Move(new Vector3(5, 0, 2));
            Assert.True(Facing(chair, 90));
            Move(new Vector3(2, 0, -1));
            Assert.True(Facing(chair, 180));
            Assert.True(Near(new Vector3(2, 0, 2), chair.transform.position));
            // Releasing puts the cursor back on the last ground hit, so the item does not jump.
            Player.MouseUp(1);
            Player.Frame();
            // Compared in screen space, within a hundredth of a pixel.
            Assert.True(Vector2.Distance(Input.mousePosition, cam.WorldToScreenPoint(hit)) < 0.01f);
            Player.KeyUp(KeyCode.LeftAlt);
            Player.Frame();
            Assert.True(Near(new Vector3(2, 0, 2), chair.transform.position));

            // Revert restores the position and rotation the chair had when placing began, in both
            // its transform and its instance.
            PlacementSystem.RevertPlacement();
            PlacementSystem.StopPlacingItem();
            Assert.Equal(Vector3.zero, chair.transform.position);
            Assert.True(Facing(chair, 0));
            Assert.Equal(Vector3.zero, chair.GetItemInstance().position);
        }

        [Fact]
        public void WallItemSticksToTheWallGridFacingOutAndNotOffOrOverItsEdge()
        {
            var painting = Spawn("Painting", new Vector3(0, 1, 0));
            var box = painting.GetComponent<BoxCollider>();
            // Spans local z 0 to 0.2 in front of its pivot, so once it faces out it stands off the
            // wall, not in it.
            box.center = new Vector3(0, 0, 0.1f);
            box.size = new Vector3(0.6f, 0.4f, 0.2f);
            PlacementSystem.StartPlacingItem(painting);
            Assert.True(wallGrid.activeSelf);

            // On the wall grid the sideways position snaps (1.2 to 1) while the height 1.6 is
            // kept, and the painting turns to face -z, out of the wall toward the camera.
            Move(new Vector3(1.2f, 1.6f, 4.88f));
            Assert.True(Near(new Vector3(1, 1.6f, 4.88f), painting.transform.position));
            Assert.True(painting.transform.forward == Vector3.back);
            Assert.True(Click());
            // At x 4.9 its 0.6 width reaches past the grid's edge at x 5, so it cannot be placed.
            Move(new Vector3(4.9f, 1.6f, 4.88f));
            Assert.False(Click());
            // A box raised off its pivot is tested at its own corners: here just above the grid's foot.
            box.center = new Vector3(0, 0.2f, 0.1f);
            // With its centre raised 0.2 and half-height 0.2, its lowest corner sits at y 0.05,
            // inside a grid that starts at y 0.
            Move(new Vector3(0, 0.05f, 4.88f));
            Assert.True(Click());
            // Off the wall the painting lands on the ground, facing +z, and cannot be placed
            // there.
            Move(new Vector3(0, 0, 2));
            Assert.True(Near(new Vector3(0, 0, 2), painting.transform.position));
            Assert.True(painting.transform.forward == Vector3.forward);
            Assert.False(Click());
            PlacementSystem.StopPlacingItem();
            Assert.False(wallGrid.activeSelf);
        }

        [Fact]
        public void StackedItemSnapsOntoAMatchingPointIsRecordedAndRevertsOntoIt()
        {
            var shelf = Spawn("Shelf", Vector3.zero);
            // Index 0 offers a Shelf point, which Box does not stack on; index 1 offers a Machine
            // point, which matches Box's stackType.
            var other = Point<AttachmentPoint>(shelf, AttachmentPointType.Shelf, new Vector3(-0.25f, 1.01f, 0));
            var point = Point<AttachmentPoint>(shelf, AttachmentPointType.Machine, new Vector3(0.25f, 1.01f, 0));
            var box = Spawn("Box", new Vector3(3, 0, -2));
            // Moving the shelf hides its points while it is held; putting it down shows them again.
            PlacementSystem.StartPlacingItem(shelf);
            PlacementSystem.StopPlacingItem();
            PlacementSystem.StartPlacingItem(box);
            Move(new Vector3(-2, 0, -2));
            // Over the non-matching point nothing snaps, and the shelf is not outlined.
            Move(other.transform.position);
            Assert.Null(shelf.OutlineColor);
            Move(new Vector3(-2, 0, -2));

            // Over the matching point the box snaps exactly onto it, and the shelf is outlined
            // blue.
            Move(point.transform.position);
            Assert.Equal(point.transform.position, box.transform.position);
            Assert.Equal(Blue, shelf.OutlineColor);
            Assert.True(Click());
            PlacementSystem.SaveCurrentItemBeingMovedPosition();
            PlacementSystem.StopPlacingItem();
            Assert.Null(shelf.OutlineColor);
            Assert.Same(point.transform, box.transform.parent);
            Assert.Same(box, shelf.GetChildPlaceableItems().Single());
            var record = shelf.GetItemInstance().stackedItems.Single();
            // The record holds the point's index among the shelf's points (1), the child's
            // instance id and its item name.
            Assert.Equal((1, box.GetItemInstance().id, "Box"), (record.attachmentIndex, record.childId, record.childItemName));

            // Picking it up drops the record; reverting stacks it again.
            PlacementSystem.StartPlacingItem(box);
            Assert.Empty(shelf.GetItemInstance().stackedItems);
            Assert.Null(box.transform.parent);
            Move(new Vector3(-2, 0, -2));
            PlacementSystem.RevertPlacement();
            PlacementSystem.StopPlacingItem();
            Assert.Same(point.transform, box.transform.parent);
            Assert.Equal(1, shelf.GetItemInstance().stackedItems.Single().attachmentIndex);
        }

        [Fact]
        public void FactoryMachinePointAlignsTheChildsAlignmentTransform()
        {
            // A shelf serves as the machine. Its point sits 1.5 along x and carries an alignment
            // transform at x 1, turned 90 degrees.
            var machine = Spawn("Shelf", Vector3.zero);
            var point = Point<FactoryMachineAttachmentPoint>(machine, AttachmentPointType.Machine, new Vector3(1.5f, 0.01f, 0));
            point.AlignmentTransform = new GameObject("Align").transform;
            point.AlignmentTransform.SetParent(machine.transform);
            point.AlignmentTransform.SetPositionAndRotation(new Vector3(1, 0, 0), Quaternion.Euler(0, 90, 0));
            var belt = Spawn("Box", new Vector3(-3, 0, -2));
            belt.alignmentTransform = new GameObject("BeltAlign").transform;
            belt.alignmentTransform.SetParent(belt.transform);
            // Half a unit behind the belt's pivot, in the belt's own space.
            belt.alignmentTransform.localPosition = new Vector3(0, 0, -0.5f);
            PlacementSystem.StartPlacingItem(belt);

            // Traced: the belt turns to yaw 90, so its local (0, 0, -0.5) becomes (-0.5, 0, 0) in
            // the world. With its pivot at x 1.5, its alignment transform lands at x 1, on the
            // point's.
            Move(new Vector3(1.5f, 0.02f, 0));
            Assert.True(Near(new Vector3(1.5f, 0, 0), belt.transform.position));
            Assert.True(Near(point.AlignmentTransform.position, belt.alignmentTransform.position));
            Assert.Equal(90, belt.GetItemInstance().yRotation, 3);
            Assert.True(Click());
            PlacementSystem.StopPlacingItem();
        }

        [Fact]
        public void AltBehaviourTakesOverTheOutlineUntilRemoved()
        {
            var chair = Spawn("Chair", new Vector3(0, 0, -3));
            Spawn("Table", new Vector3(-3, 0, 0));
            var counter = Spawn("Table", new Vector3(3, 0, 0)).GetComponent<Collider>();
            var yellow = new Color32(255, 255, 0, 255);
            // Applies only while the overlapped collider is the counter's, and then outlines the
            // chair yellow in place of the usual red.
            var behaviour = new PlacementOutlineAltBehavior
            {
                predicate = (item, overlapping) => overlapping == counter,
                onPlacementInvalid = (item, overlapping) => item.Outline(yellow)
            };
            PlacementSystem.AddAltBehavior(behaviour);
            PlacementSystem.StartPlacingItem(chair);

            // This table is not the counter, so the usual red outline is kept.
            Move(new Vector3(-3, 0, 0));
            Assert.Equal(Red, chair.OutlineColor);
            Move(new Vector3(0, 0, -2));
            Move(new Vector3(3, 0, 0));
            Assert.Equal(yellow, chair.OutlineColor);
            // Removing the behaviour takes effect at once: the chair, still over the counter,
            // turns red without another frame.
            PlacementSystem.RemoveAltBehavior(behaviour);
            Assert.Equal(Red, chair.OutlineColor);
            Move(new Vector3(0, 0, -2));
            Assert.Null(chair.OutlineColor);
            PlacementSystem.StopPlacingItem();
        }

        [Fact]
        public void WallsTolerateMoreOverlapThanItems()
        {
            // Both walls and interactive items count as obstacles here.
            const int mask = LayerHelper.wallsLayerMask | LayerHelper.interactiveItemsAndOutlinedLayerMask;
            // The wall's face is at z 4.9: 0.05 into it is tolerated, 0.15 is not.
            var chair = Spawn("Chair", new Vector3(0, 0, 4.45f));
            // The chair's unit box reaches 0.5 past its pivot in z: at 4.45 its front is at 4.95,
            // and at 4.55 it is at 5.05.
            Assert.True(chair.IsGroundPlacementValid(mask));
            chair.transform.position = new Vector3(0, 0, 4.55f);
            Assert.False(chair.IsGroundPlacementValid(mask));
            // After a failed check, PlacementValidation.CurrentOverlappingCollider names the
            // collider that caused it.
            Assert.Equal("Wall", PlacementValidation.CurrentOverlappingCollider.name);

            chair.transform.position = Vector3.zero;
            // The chair spans x -0.5 to 0.5. A table at 0.995 starts at 0.495, a 0.005 overlap
            // that is tolerated; at 0.98 the 0.02 overlap blocks.
            var table = Spawn("Table", new Vector3(0.995f, 0, 0));
            Assert.True(chair.IsGroundPlacementValid(mask));
            table.transform.position = new Vector3(0.98f, 0, 0);
            Assert.False(chair.IsGroundPlacementValid(mask));
        }

        [Fact]
        public void OwnStackedEmbeddedAndAttachmentPointCollidersDoNotBlock()
        {
            const int mask = LayerHelper.interactiveItemsAndOutlinedLayerMask;
            var shelf = Spawn("Shelf", Vector3.zero);
            var box = Spawn("Box", new Vector3(0, 0.9f, 0));
            // The box at y 0.9 overlaps the shelf's top at 1, but it is stacked on the shelf, so
            // it does not count.
            box.SetToParentPlaceableItem(shelf, Point<AttachmentPoint>(shelf, AttachmentPointType.Machine, new Vector3(0, 0.9f, 0)));
            // An embedded rug right under the shelf does not block it either.
            Spawn("Rug", Vector3.zero);
            var table = Spawn("Table", new Vector3(1.3f, 0, 0));
            // The table's point reaches 0.1 into the shelf.
            Point<AttachmentPoint>(table, AttachmentPointType.Machine, new Vector3(-0.7f, 0.5f, 0)).gameObject.layer = LayerHelper.InteractiveItemsLayerIndex;
            // The shelf reaches x 0.5 and the table starts at 0.8; the table's point pad spans 0.4
            // to 0.8 and overlaps the shelf only as an attachment point.
            Assert.True(shelf.IsGroundPlacementValid(mask));

            // The stacked box reaches over the table, which the shelf itself does not touch.
            box.transform.position = new Vector3(0.5f, 0.9f, 0);
            // Moved to x 0.5, the box spans 0 to 1 and overlaps the table from 0.8, so the stacked
            // child's collider fails the parent's check and the table is reported.
            Assert.False(shelf.IsGroundPlacementValid(mask));
            Assert.Same(table.GetComponent<Collider>(), PlacementValidation.CurrentOverlappingCollider);
        }
    }
}
