/*
 * Builds a small designer scene in code and drives InteriorDesignerController with scripted input.
 * The constructor runs Player.Reset, clears the interior elements cache, runs Player.Start, builds
 * the scene, and ends with one Player.Frame. Components whose fields must be filled before Awake
 * or OnEnable are added to inactive objects, filled in (private fields through reflection), then
 * activated. The input helpers each hand input to Player and call Player.Frame. ClickButton finds
 * a tool button by the same position formula the constructor used to lay the toolbar out.
 */
using System;
using System.Linq;
using BigAmbitions.InteriorDesigner;
using BigAmbitions.InteriorDesigner.InteriorElements;
using BigAmbitions.Items;
using BigAmbitions.PlacementSystem;
using Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// A small building for the designer, made in code as the host would load it: a camera, an
    /// event system, a 2x2 floor, a straight wall of three panels, the building grid, the tool
    /// buttons and overlays, and the controller, after the game has started.
    /// </summary>
    public class DesignerScene
    {
        public readonly Camera Camera;
        public readonly Transform Building;
        public readonly InteriorDesignerController Controller;
        /// <summary>
        /// Floors holds tiles at (0,0,0), (1,0,0), (0,0,1) and (1,0,1) in that order. Walls holds
        /// panels centred at x -0.5, 0.5 and 1.5 on z 3, so Walls[1] is the middle panel.
        /// </summary>
        public readonly InteriorElement[] Floors;
        public readonly InteriorElement[] Walls;
        public readonly GameObject Overlay;

        /// <summary>
        /// The balance and warehouse flag are copied onto the controller while its object is still
        /// inactive.
        /// </summary>
        public DesignerScene(float balance = 1000f, bool warehouse = false)
        {
            Player.Reset();
            InteriorElementsHelper.InteriorElementsCache.Clear();
            Player.Start();

            // The MainCamera tag makes Camera.main return this camera. From (0.5, 6, -6), pitched
            // 40 degrees down, it faces the tiles and walls.
            var cameraObject = new GameObject("Camera") { tag = "MainCamera" };
            Camera = cameraObject.AddComponent<Camera>();
            cameraObject.transform.SetPositionAndRotation(new Vector3(0.5f, 6f, -6f), Quaternion.Euler(40f, 0f, 0f));
            // Without an EventSystem, UI Buttons receive no pointer clicks.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            Building = new GameObject("Building").transform;
            // The 40 x 1 x 40 box centred at y -0.6 has its top at -0.1. That is the bottom of
            // each floor tile's collider, which spans y -0.1 to 0.
            var ground = new GameObject("Ground") { layer = LayerHelper.GroundLayerIndex };
            ground.transform.SetParent(Building);
            ground.transform.position = new Vector3(0f, -0.6f, 0f);
            ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
            Floors = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1) }
                .Select(p => Element(InteriorMaterialPreset.MaterialType.Floor, "FloorWood", p)).ToArray();
            // Each panel is 1 m wide, so together they cover x -1 to 2.
            Walls = new[] { -0.5f, 0.5f, 1.5f }
                .Select(x => Element(InteriorMaterialPreset.MaterialType.Wall, "WallPaint", new Vector3(x, 0, 3))).ToArray();

            var grid = new GameObject("Grid");
            // The grid stays inactive until both arrays are set. BuildingGrid.OnEnable then
            // registers it as PlacementSystem.currentBuildingGrid.
            grid.SetActive(false);
            var buildingGrid = grid.AddComponent<BuildingGrid>();
            // There is one ground grid and one wall grid, so only heightIndex 0 is valid for
            // ShowGrid and HideGrid.
            buildingGrid.groundGrids = new[] { new GameObject("GroundGrid") };
            buildingGrid.wallGrids = new[] { new GameObject("WallGrid") };
            grid.SetActive(true);

            var designer = new GameObject("Designer");
            // The controller's fields and private references are all set before the object is
            // activated.
            designer.SetActive(false);
            Controller = designer.AddComponent<InteriorDesignerController>();
            Controller.buildingRoot = Building;
            Controller.balance = balance;
            Controller.isInWarehouse = warehouse;
            Overlay = Ui("MoneyOverlay", Vector2.zero);
            Overlay.AddComponent<UIHoverAboveObject>();
            Overlay.SetActive(false);
            Set(Controller, "moneyAmountOverlay", Overlay.GetComponent<UIHoverAboveObject>());
            Set(Controller, "eyedropperColorOverlay", EyedropperOverlay());
            // Skip(1) drops the enum's first value. Button i sits at x 40 + 60i, y 1040, so the
            // first remaining tool is at x 40 and the third at x 160.
            Set(Controller, "toolButtons", Enum.GetValues(typeof(ToolName)).Cast<ToolName>().Skip(1)
                .Select((tool, i) => ToolButton(tool, new Vector2(40f + 60f * i, 1040f))).ToList());
            designer.SetActive(true);
            Player.Frame();
        }

        /// <summary>
        /// GetField with NonPublic | Instance finds only instance fields declared on the runtime
        /// type, not private fields of its base classes. If the field is not found, GetField
        /// returns null and SetValue throws.
        /// </summary>
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

        private static GameObject Ui(string name, Vector2 screenPosition)
        {
            // Adding RectTransform at creation gives the object a RectTransform instead of a plain
            // Transform, so the cast below holds. Each element is 50 x 50 at the given position.
            var go = new GameObject(name, typeof(RectTransform));
            var rect = (RectTransform)go.transform;
            rect.sizeDelta = new Vector2(50f, 50f);
            rect.position = screenPosition;
            return go;
        }

        private static ToolButton ToolButton(ToolName tool, Vector2 screenPosition)
        {
            GameObject go = Ui(tool + "Button", screenPosition);
            // The object stays inactive until ToolButton has its button and selectedBackground
            // references.
            go.SetActive(false);
            go.AddComponent<Image>();
            var toolButton = go.AddComponent<ToolButton>();
            toolButton.toolName = tool;
            Set(toolButton, "button", go.AddComponent<Button>());
            var selected = new GameObject("Selected");
            selected.transform.SetParent(go.transform);
            Set(toolButton, "selectedBackground", selected);
            go.SetActive(true);
            return toolButton;
        }

        private static EyedropperColorOverlay EyedropperOverlay()
        {
            GameObject go = Ui("EyedropperOverlay", new Vector2(100f, 100f));
            go.SetActive(false);
            // The swatch is a child of the overlay and is passed to it as colorTemplate.
            GameObject template = Ui("Swatch", new Vector2(100f, 100f));
            template.transform.SetParent(go.transform);
            var overlay = go.AddComponent<EyedropperColorOverlay>();
            Set(overlay, "colorTemplate", template.AddComponent<Image>());
            go.SetActive(true);
            return overlay;
        }

        /// A one-metre floor tile (one sub-mesh, a box collider) or a wall panel (front sub-mesh 0
        /// facing -z and back sub-mesh 1, painted through its mesh collider).
        private InteriorElement Element(InteriorMaterialPreset.MaterialType type, string preset, Vector3 position)
        {
            bool wall = type == InteriorMaterialPreset.MaterialType.Wall;
            var go = new GameObject(type + " " + position) { layer = wall ? LayerHelper.WallsLayerIndex : LayerHelper.GroundLayerIndex };
            go.SetActive(false);
            go.transform.SetParent(Building);
            go.transform.position = position;
            var mesh = new Mesh();
            if (wall)
            {
                // The front quad lies at z -0.05 and the back quad at z +0.05. Each is 1 m wide
                // and 3 m tall, from y 0.
                mesh.vertices = new[]
                {
                    new Vector3(-0.5f, 0, -0.05f), new Vector3(-0.5f, 3, -0.05f), new Vector3(0.5f, 3, -0.05f), new Vector3(0.5f, 0, -0.05f),
                    new Vector3(-0.5f, 0, 0.05f), new Vector3(0.5f, 0, 0.05f), new Vector3(0.5f, 3, 0.05f), new Vector3(-0.5f, 3, 0.05f)
                };
                // The first four normals face -z (front) and the last four face +z (back).
                mesh.normals = Enumerable.Repeat(Vector3.back, 4).Concat(Enumerable.Repeat(Vector3.forward, 4)).ToArray();
                mesh.SetTriangles(new[] { 0, 1, 2, 0, 2, 3 }, 0);
                mesh.SetTriangles(new[] { 4, 5, 6, 4, 6, 7 }, 1);
            }
            else
            {
                // The floor quad is 1 x 1 at y 0 and faces up.
                mesh.vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(-0.5f, 0, 0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, -0.5f) };
                mesh.normals = Enumerable.Repeat(Vector3.up, 4).ToArray();
                mesh.SetTriangles(new[] { 0, 1, 2, 0, 2, 3 }, 0);
            }
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            var renderer = go.AddComponent<MeshRenderer>();
            // One material is given for each sub-mesh.
            renderer.sharedMaterials = wall ? new[] { new Material(), new Material() } : new[] { new Material() };
            var element = go.AddComponent<InteriorElement>();
            element.type = type;
            element.elementRenderer = renderer;
            element.meshFilter = go.GetComponent<MeshFilter>();
            element.materialData = new[] { new MaterialIndexData { materialIndex = 0, preset = InteriorElementsHelper.PresetsDictionary[preset] } };
            var box = go.AddComponent<BoxCollider>();
            // The wall box spans y 0 to 3 and is 0.1 deep. The floor box spans y -0.1 to 0 under
            // the tile.
            box.center = wall ? new Vector3(0, 1.5f, 0) : new Vector3(0, -0.05f, 0);
            box.size = wall ? new Vector3(1f, 3f, 0.1f) : new Vector3(1f, 0.1f, 1f);
            element.restOfColliders = new Collider[] { box };
            if (wall)
            {
                // Wall panels get a mesh collider built from the same two-sided mesh, separate
                // from the box collider in restOfColliders.
                element.wallPaintingCollider = go.AddComponent<MeshCollider>();
                element.wallPaintingCollider.sharedMesh = mesh;
            }
            go.SetActive(true);
            return element;
        }

        /// An item from the shipped data: a box collider on the items' layer, built inactive so its
        /// name is set before Awake, and added to the controller's list.
        public ItemController Item(string itemName, Vector3 position)
        {
            var go = new GameObject(itemName) { layer = LayerHelper.InteractiveItemsLayerIndex };
            // The box keeps the default size of 1. With its centre at 0.5, it spans y 0 to 1 above
            // the item's position.
            go.SetActive(false);
            go.transform.SetParent(Building);
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.5f, 0f);
            var item = go.AddComponent<ItemController>();
            item.itemName = itemName;
            go.SetActive(true);
            // The item is added only after activation, once Awake has created its ItemInstance.
            Controller.AddItem(item);
            return item;
        }

        /// An item on a new attachment point of the parent, as placing it there leaves it.
        public ItemController Stack(string itemName, ItemController parent, Vector3 localPosition)
        {
            // The point is a child of the parent item, so the parent's Owns check treats it as the
            // parent's own and lists it among its attachment points.
            var go = new GameObject("Point") { layer = LayerHelper.GuidersLayerIndex };
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = localPosition;
            go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.02f, 0.4f);
            var point = go.AddComponent<AttachmentPoint>();
            point.AttachmentPointType = AttachmentPointType.Machine;
            // The item is first created free at the point's world position, then passed to
            // PlacementSystem.SetItemPosition with the parent and point.
            ItemController item = Item(itemName, go.transform.position);
            PlacementSystem.SetItemPosition(item, go.transform.position, Quaternion.identity, 0f, parent, point, false);
            return item;
        }

        public void Hover(Vector3 world)
        {
            Player.SetMousePosition(Camera.WorldToScreenPoint(world));
            Player.Frame();
        }

        public void Press(int button = 0)
        {
            Player.MouseDown(button);
            Player.Frame();
        }

        public void Release(int button = 0)
        {
            Player.MouseUp(button);
            Player.Frame();
        }

        /// <summary>
        /// Hover, Press and Release each call Player.Frame, so one click spans three frames.
        /// </summary>
        public void Click(Vector3 world, int button = 0)
        {
            Hover(world);
            Press(button);
            Release(button);
        }

        /// <summary>
        /// Key down and key up fall in separate frames.
        /// </summary>
        public void Key(KeyCode key)
        {
            Player.KeyDown(key);
            Player.Frame();
            Player.KeyUp(key);
            Player.Frame();
        }

        public void ClickButton(ToolName tool)
        {
            // This reuses the constructor's layout formula: tool value 1 maps to x 40, and value 3
            // to x 160.
            Player.SetMousePosition(new Vector2(40f + 60f * ((int)tool - 1), 1040f));
            Press();
            Release();
        }

        /// The front of a wall panel, or the top of a floor tile.
        public static Vector3 Face(InteriorElement element) =>
            element.IsWall ? element.transform.position + new Vector3(0f, 1.5f, -0.06f) : element.transform.position;

        /// <summary>
        /// Only the first materialData entry is read.
        /// </summary>
        public static int ColorIndex(InteriorElement element) => element.materialData[0].colorIndex;

        public static string PresetId(InteriorElement element) => element.materialData[0].preset.uuid;
    }
}
