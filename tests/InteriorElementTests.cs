/*
 * Builds InteriorElement walls and floors from hand-made two-face meshes and checks how they
 * choose and share material instances, apply presets and colour variants, serialize, switch
 * colliders for the painting tools, report facing, link to touching neighbours, and how wall
 * visibility and hover labels behave. Each element is assembled while inactive and switched on
 * last, so its Awake and OnEnable see the filled fields. The constructor clears the
 * material-variant and element caches and the static wall-visibility state, because tests compare
 * shared instances and cached ids across elements.
 */
using System;
using System.Linq;
using System.Reflection;
using BigAmbitions.InteriorDesigner;
using BigAmbitions.InteriorDesigner.InteriorElements;
using BigAmbitions.InteriorDesigner.Tools;
using BigAmbitions.SoundSystem;
using Buildings.Indoors;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using static Game.Tests.Logs;
using MaterialType = InteriorMaterialPreset.MaterialType;

namespace Game.Tests
{
    public class InteriorElementTests
    {
        /// <summary>
        /// Shader property id of the base colour, read back to see which variant a slot shows.
        /// </summary>
        private static readonly int BaseColor = Shader.PropertyToID("_BaseColor");
        /// <summary>
        /// Fresh authored materials for each test, so Same checks show whether a slot kept them.
        /// </summary>
        private readonly Material plaster = new Material { name = "Plaster" };
        private readonly Material trim = new Material { name = "Trim" };

        public InteriorElementTests()
        {
            Player.Reset();
            InteriorElementsHelper.Init();
            InteriorElement.ClearMaterialVariantsCache();
            InteriorElementsHelper.InteriorElementsCache.Clear();
            WallsVisibilityHelper.currentWallsVisibility = WallsVisibility.AllVisible;
            WallsVisibilityHelper.onWallsVisibilityChanged = null;
        }

        private static InteriorMaterialPreset Preset(string uuid) => InteriorElementsHelper.PresetsDictionary[uuid];

        /// <summary>
        /// Sets a non-public instance field by reflection; a wrong name makes GetField return null
        /// and the call throw a NullReferenceException.
        /// </summary>
        private static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// One sub-mesh per quad; each quad's corners wind so that their face normal is the given one.
        private static Mesh TwoFaces(Vector3[] first, Vector3 firstNormal, Vector3[] second, Vector3 secondNormal)
        {
            // Vertices 0–3 form the first quad and 4–7 the second, each split into triangles 0-1-2
            // and 0-2-3 in its own sub-mesh.
            var mesh = new Mesh { vertices = first.Concat(second).ToArray() };
            mesh.normals = Enumerable.Repeat(firstNormal, 4).Concat(Enumerable.Repeat(secondNormal, 4)).ToArray();
            mesh.SetTriangles(new[] { 0, 1, 2, 0, 2, 3 }, 0);
            mesh.SetTriangles(new[] { 4, 5, 6, 4, 6, 7 }, 1);
            return mesh;
        }

        /// A 1 m wide, 3 m high panel: sub-mesh 0 faces -z (front), sub-mesh 1 faces +z (back).
        private static Mesh WallMesh() => TwoFaces(
            new[] { new Vector3(-0.5f, 0, -0.05f), new Vector3(-0.5f, 3, -0.05f), new Vector3(0.5f, 3, -0.05f), new Vector3(0.5f, 0, -0.05f) }, Vector3.back,
            new[] { new Vector3(-0.5f, 0, 0.05f), new Vector3(0.5f, 0, 0.05f), new Vector3(0.5f, 3, 0.05f), new Vector3(-0.5f, 3, 0.05f) }, Vector3.forward);

        /// A 1x1 m tile: sub-mesh 0 is the top, sub-mesh 1 the underside.
        private static Mesh FloorMesh() => TwoFaces(
            new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(-0.5f, 0, 0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, -0.5f) }, Vector3.up,
            new[] { new Vector3(-0.5f, -0.1f, -0.5f), new Vector3(0.5f, -0.1f, -0.5f), new Vector3(0.5f, -0.1f, 0.5f), new Vector3(-0.5f, -0.1f, 0.5f) }, Vector3.down);

        /// Built inactive and configured as the editor would, then activated (Awake, OnEnable).
        private InteriorElement Element(MaterialType type, Vector3 position, float yaw, Transform parent, bool exterior, params int[] changeable)
        {
            var go = new GameObject(type + " " + position);
            // Kept inactive while its fields are set, so Awake and OnEnable run only on the
            // SetActive(true) at the end.
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            go.transform.rotation = Quaternion.Euler(0, yaw, 0);
            Mesh mesh = type == MaterialType.Wall ? WallMesh() : FloorMesh();
            var filter = go.AddComponent<MeshFilter>();
            filter.sharedMesh = mesh;
            var renderer = go.AddComponent<MeshRenderer>();
            // Two slots, one per sub-mesh: plaster on the first and trim on the second.
            renderer.sharedMaterials = new[] { plaster, trim };
            var element = go.AddComponent<InteriorElement>();
            element.type = type;
            element.elementRenderer = renderer;
            element.meshFilter = filter;
            // One materialData entry per changeable sub-mesh index given; sub-meshes not listed
            // get no entry.
            element.materialData = changeable.Select(i => new MaterialIndexData { materialIndex = i }).ToArray();
            element.restOfColliders = new Collider[] { go.AddComponent<BoxCollider>() };
            if (type == MaterialType.Wall)
            {
                // Walls also get a mesh collider over the panel for painting hits; the exterior
                // flag is a private field, so reflection sets it.
                element.wallPaintingCollider = go.AddComponent<MeshCollider>();
                element.wallPaintingCollider.sharedMesh = mesh;
                SetField(element, "isExteriorWall", exterior);
            }
            else
            {
                // Floors carry a StepSound instead, which floor presets change.
                element.stepSound = go.AddComponent<StepSound>();
            }
            go.SetActive(true);
            return element;
        }

        /// <summary>
        /// A wall given no changeable indices gets both sub-meshes as changeable.
        /// </summary>
        private InteriorElement Wall(Vector3 position, float yaw = 0, Transform parent = null, params int[] changeable) =>
            Element(MaterialType.Wall, position, yaw, parent, false, changeable.Length > 0 ? changeable : new[] { 0, 1 });

        private InteriorElement Floor(Vector3 position, Transform parent = null) =>
            Element(MaterialType.Floor, position, 0, parent, false, 0, 1);

        private static Material Slot(InteriorElement element, int index) => element.elementRenderer.sharedMaterials[index];

        /// <summary>
        /// Compares with Vector3's == rather than exact Equals, and prints both values when the
        /// check fails.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"expected {expected}, got {actual}");

        [Fact]
        public void AwakeGivesEverySlotACachedInstanceAndExtractsTheWallShadow()
        {
            Player.Start();
            InteriorElement inner = Wall(Vector3.zero, changeable: 0);
            InteriorElement other = Wall(new Vector3(5, 0, 0), changeable: 0);
            InteriorElement exterior = Element(MaterialType.Wall, new Vector3(10, 0, 0), 0, null, true, 0, 1);

            // A changeable slot keeps its authored material until a preset comes; the rest get instances.
            Assert.Same(plaster, Slot(inner, 0));
            // The trim slot gets an instance, and two interior walls share that instance through
            // the cache.
            Assert.NotSame(trim, Slot(inner, 1));
            Assert.Same(Slot(inner, 1), Slot(other, 1));
            Assert.Equal(0f, Slot(inner, 1).GetFloat("_IsExteriorWall"));
            // Interior slots get the height cut range (−0.4, 8.1).
            Assert.Equal(new Vector4(-0.4f, 8.1f, 0, 0), Slot(inner, 1).GetVector("_HeightCut_Min_Max"));

            // On an exterior wall even the changeable plaster slot is replaced, and the trim gets
            // a separate instance, flagged 1 but still named Trim.
            Assert.NotSame(plaster, Slot(exterior, 0));
            Assert.Equal("Trim", Slot(exterior, 1).name);
            Assert.Equal(1f, Slot(exterior, 1).GetFloat("_IsExteriorWall"));
            Assert.NotSame(Slot(inner, 1), Slot(exterior, 1));

            // The element itself casts no shadow; a first child renderer on the same mesh casts
            // it, with a ShadowOnlyMaterial in each slot.
            Assert.Equal(ShadowCastingMode.Off, inner.elementRenderer.shadowCastingMode);
            var caster = inner.transform.GetChild(0).GetComponent<MeshRenderer>();
            Assert.Equal(ShadowCastingMode.ShadowsOnly, caster.shadowCastingMode);
            Assert.Same(inner.meshFilter.sharedMesh, caster.GetComponent<MeshFilter>().sharedMesh);
            Assert.Equal(new[] { "ShadowOnlyMaterial", "ShadowOnlyMaterial" }, caster.sharedMaterials.Select(m => m?.name));
        }

        [Fact]
        public void SetMaterialPresetPaintsTheChosenSubMeshAndSharesEqualVariants()
        {
            InteriorElement a = Wall(Vector3.zero);
            InteriorElement b = Wall(new Vector3(5, 0, 0));
            InteriorMaterialPreset tiles = Preset("WallTiles");

            // Sub-mesh 1 with colour index 1: only slot 1 changes, taking variant 1's colour and
            // glossiness 0 while keeping the height cut.
            a.SetMaterialPreset(tiles, 1, 1);
            Assert.Same(plaster, Slot(a, 0));
            Assert.Equal("WallTilesMaterial", Slot(a, 1).name);
            Assert.Equal(tiles.variants[1].materialData[0].color, Slot(a, 1).GetColor(BaseColor));
            Assert.Equal(0f, Slot(a, 1).GetFloat("_Glossy"));
            Assert.Equal(new Vector4(-0.4f, 8.1f, 0, 0), Slot(a, 1).GetVector("_HeightCut_Min_Max"));
            // materialData[1] is sub-mesh 1 here, because the default wall lists 0 and then 1.
            Assert.Same(tiles, a.materialData[1].preset);

            // Without an index every changeable slot takes it; the default colour -1 renders variant 0.
            b.SetMaterialPreset(tiles);
            Assert.Equal(-1, b.materialData[0].colorIndex);
            Assert.Equal(tiles.variants[0].materialData[0].color, Slot(b, 0).GetColor(BaseColor));
            Assert.Equal(1f, Slot(b, 0).GetFloat("_Glossy"));
            Assert.Same(Slot(b, 0), Slot(b, 1));

            // A colour index past the list is variant 0 too, so it shares that instance.
            a.SetMaterialPreset(tiles, 0, 7);
            // The stored index stays 7 even though variant 0 is drawn.
            Assert.Equal(7, a.GetMaterialColorIndex(0));
            Assert.Same(Slot(b, 0), Slot(a, 0));
            Assert.NotSame(Slot(a, 0), Slot(a, 1));

            // A floor preset does not fit a wall.
            a.SetMaterialPreset(Preset("FloorWood"), 0, 0);
            // The floor preset is refused: the slot keeps the tiles preset and material.
            Assert.Same(tiles, a.materialData[0].preset);
            Assert.Equal("WallTilesMaterial", Slot(a, 0).name);
        }

        [Fact]
        public void FloorStepSoundFollowsTheLastPresetApplied()
        {
            InteriorElement floor = Floor(Vector3.zero);
            // Floor presets set the step sound whichever sub-mesh they go to.
            floor.SetMaterialPreset(Preset("FloorWood"), 0, 1);
            Assert.Equal(FootStepSoundType.Wood, floor.stepSound.footStepSoundType);
            floor.SetMaterialPreset(Preset("FloorCarpet"), 1, 0);
            Assert.Equal(FootStepSoundType.Carpet, floor.stepSound.footStepSoundType);
            // A wall preset on a floor changes nothing, so Carpet stays.
            floor.SetMaterialPreset(Preset("WallPaint"));
            Assert.Equal(FootStepSoundType.Carpet, floor.stepSound.footStepSoundType);
        }

        [Fact]
        public void SerializeThenDeserializeCopiesTheDesignAndSkipsUnknownPresets()
        {
            InteriorElement source = Wall(Vector3.zero);
            InteriorElement target = Wall(new Vector3(5, 0, 0));
            source.UUID = "source";
            source.SetMaterialPreset(Preset("WallPaint"), 0, 1);
            source.SetMaterialPreset(Preset("WallTiles"), 1, 0);

            // The design carries the UUID and, for each materialData entry, the preset id and
            // colour index.
            SerializedInteriorDesign design = source.Serialize();
            Assert.Equal("source", design.UUID);
            target.Deserialize(design);
            Assert.Equal(new[] { "WallPaint", "WallTiles" }, target.materialData.Select(x => x.preset.uuid));
            Assert.Equal(1, target.GetMaterialColorIndex(0));
            // Equal presets and colours resolve to the very same cached instances on the target.
            Assert.Same(Slot(source, 0), Slot(target, 0));
            Assert.Same(Slot(source, 1), Slot(target, 1));

            // An unknown id on slot 0 logs a warning, and the slot keeps colour index 1, while
            // slot 1 still takes its new index 1.
            design.materials[0].MaterialID = "gone";
            design.materials[1].ColorIndex = 1;
            string log = Log(() => target.Deserialize(design));
            Assert.Contains("Warning: Material id gone not found", log);
            Assert.Equal(1, target.GetMaterialColorIndex(0));
            Assert.Equal(1, target.GetMaterialColorIndex(1));
        }

        [Fact]
        public void PaintingColliderIsOnWhileTheElementToolOrEyedropperRunsAndRaycastsNameTheSubMesh()
        {
            InteriorElement wall = Wall(Vector3.zero, changeable: 1);
            // Outside the painting tools, only the rest colliders are on.
            Player.Frame();
            Assert.False(wall.wallPaintingCollider.enabled);
            Assert.True(wall.restOfColliders[0].enabled);

            var tool = new InteriorElementTool();
            tool.OnToolSelected(null);
            Assert.True(wall.wallPaintingCollider.enabled);
            Assert.False(wall.restOfColliders[0].enabled);

            // A ray from z −5 looking along +z hits the front quad at z −0.05, which is sub-mesh
            // 0.
            Assert.True(Physics.Raycast(new Vector3(0.2f, 1, -5), Vector3.forward, out RaycastHit front));
            Assert.Same(wall.wallPaintingCollider, front.collider);
            Assert.Equal(0, wall.GetSubMeshIndexFromRaycastHit(front));
            // Sub-mesh 0 cannot be changed; with one changeable section a hit falls back to it.
            Assert.Equal(1, wall.GetSubMeshIndexFromRaycastHit(front, true));
            // From the other side, the ray hits the back quad, sub-mesh 1.
            Assert.True(Physics.Raycast(new Vector3(-0.3f, 2, 5), Vector3.back, out RaycastHit back));
            Assert.Equal(1, wall.GetSubMeshIndexFromRaycastHit(back));

            tool.OnToolDeselected();
            Assert.False(wall.wallPaintingCollider.enabled);
            Assert.True(wall.restOfColliders[0].enabled);

            // A hit on a box collider carries no triangle.
            Assert.True(Physics.Raycast(new Vector3(0.2f, 0.2f, -5), Vector3.forward, out RaycastHit box));
            int index = 0;
            Assert.Contains("Error: Triangle index -1", Log(() => index = wall.GetSubMeshIndexFromRaycastHit(box)));
            // The call logs an error and returns −1.
            Assert.Equal(-1, index);

            var eyedropper = new EyedropperTool();
            // The eyedropper switches the same colliders on and off.
            eyedropper.OnToolSelected();
            Assert.True(wall.wallPaintingCollider.enabled);
            eyedropper.OnToolDeselected();
            Assert.False(wall.wallPaintingCollider.enabled);
        }

        [Fact]
        public void SubMeshFacingAndFrontPositionFollowTheElementRotation()
        {
            InteriorElement turned = Wall(new Vector3(2, 0, 0), 90);
            // A yaw of 90 turns the front normal from −z to −x; with true, the mesh's own −z comes
            // back unturned.
            Near(Vector3.left, turned.GetForwardDirectionOfSubMesh(0));
            Near(Vector3.back, turned.GetForwardDirectionOfSubMesh(0, true));
            // The front position lies 1.05 along the given direction: 2 − 1.05 = 0.95 in x here,
            // and z = −1.05 for the unturned wall.
            Near(new Vector3(0.95f, 2, 0), turned.GetFrontPosition(0, Vector3.left));

            InteriorElement straight = Wall(Vector3.zero);
            Near(new Vector3(0, 0, -1.05f), straight.GetFrontPosition(0, Vector3.back));

            turned.materialData[1].customForwardDirection = Vector3.forward;
            // A custom forward replaces the mesh normal and is still turned by the yaw, so +z
            // becomes +x.
            Near(Vector3.right, turned.GetForwardDirectionOfSubMesh(1));

            // The entry for sub-mesh 1 is found wherever it sits in materialData.
            InteriorElement back = Wall(new Vector3(5, 0, 0), changeable: 1);
            back.materialData[0].customForwardDirection = Vector3.left;
            // With only sub-mesh 1 changeable, its entry is materialData[0]; sub-mesh 0 has no
            // entry and uses the mesh normal.
            Near(Vector3.left, back.GetForwardDirectionOfSubMesh(1));
            Near(Vector3.back, back.GetForwardDirectionOfSubMesh(0));
        }

        [Fact]
        public void ChangeableSectionsAndColourIndices()
        {
            InteriorElement wall = Wall(Vector3.zero, changeable: 1);
            Assert.True(wall.IsChangeableElement());
            Assert.True(wall.IsChangeableElement(1));
            Assert.False(wall.IsChangeableElement(0));
            // With no indices given, the wall has no changeable section at all.
            Assert.False(Element(MaterialType.Wall, Vector3.one, 0, null, false).IsChangeableElement());

            // With index −1, colour index 1 lands on sub-mesh 1, the only changeable one, and is
            // also what the no-argument read returns.
            wall.SetMaterialPreset(Preset("WallPaint"), -1, 1);
            Assert.Equal(1, wall.GetMaterialColorIndex());
            Assert.Equal(1, wall.GetMaterialColorIndex(1));
            // Sub-mesh 0 has no materialData entry, so asking for its colour index throws.
            Assert.Throws<InvalidOperationException>(() => wall.GetMaterialColorIndex(0));
        }

        [Fact]
        public void FloorAndWallNeighboursLinkTouchingPiecesAndCacheThemById()
        {
            var building = new GameObject("Building").transform;
            // At x 3.3 and 4.3 float rounding leaves the shared edges 2e-7 apart; they still touch.
            InteriorElement[] floors =
            {
                Floor(new Vector3(3.3f, 0, 0), building), Floor(new Vector3(4.3f, 0, 0), building),
                Floor(new Vector3(3.3f, 0, 1), building), Floor(new Vector3(4.3f, 0, 1), building)
            };
            // This floor is far from the grid and has no neighbour.
            InteriorElement apart = Floor(new Vector3(9, 0, 0), building);
            InteriorElement ignored = Floor(new Vector3(2.3f, 0, 0), building);
            // Ignore leaves this floor unlinked even though it meets floors[0] at x 2.8.
            ignored.floorNeighborTest = InteriorElement.FloorNeighborTest.Ignore;

            InteriorElement a = Wall(new Vector3(0, 0, 3), 0, building);
            InteriorElement b = Wall(new Vector3(1, 0, 3), 0, building);
            // At x −1 with yaw 180, this wall touches a from the other side and faces the other
            // way.
            InteriorElement turned = Wall(new Vector3(-1, 0, 3), 180, building);
            // At x 4 this wall is 3 m from b, too far to touch.
            InteriorElement far = Wall(new Vector3(4, 0, 3), 0, building);
            a.UUID = "kept";

            // One call links floors and walls and gives every element a unique UUID, keeping any
            // UUID already set.
            string log = Log(() => InteriorElementsHelper.UpdateFloorWallNeighbors(building));

            InteriorElement[] all = building.GetComponentsInChildren<InteriorElement>();
            Assert.Equal("kept", a.UUID);
            Assert.Equal(all.Length, all.Select(x => x.UUID).Distinct().Count());
            Assert.All(all, x => Assert.Same(x, InteriorElementsHelper.InteriorElementsCache[x.UUID]));
            // Each new id is logged once: every element except a, which already had one.
            Assert.Equal(all.Length - 1, log.Split("New UID").Length - 1);

            foreach (InteriorElement floor in floors)
            {
                // Each of the four floors, diagonals included, links to the other three.
                Assert.Equal(floors.Where(x => x != floor).ToHashSet(), floor.floorNeighbors.ToHashSet());
            }
            Assert.Empty(apart.floorNeighbors);
            Assert.Empty(ignored.floorNeighbors);

            // The turned panel's back (sub-mesh 1) faces the same way as a's front.
            Assert.Equal(new[] { (b, 0), (turned, 1) }, a.materialData[0].wallNeighbors.Select(x => (x.neighborElement, x.materialIndex)).OrderBy(x => x.materialIndex));
            Assert.Equal(new[] { (turned, 0), (b, 1) }, a.materialData[1].wallNeighbors.Select(x => (x.neighborElement, x.materialIndex)).OrderBy(x => x.materialIndex));
            // b touches only a, on the same side.
            Assert.Equal(new[] { (a, 0) }, b.materialData[0].wallNeighbors.Select(x => (x.neighborElement, x.materialIndex)));
            Assert.Empty(far.materialData[0].wallNeighbors);

            // By its colliders' bounds a floor reaches pieces its renderer does not; links are rebuilt, not added twice.
            ((BoxCollider)apart.restOfColliders[0]).size = new Vector3(8.4f, 1, 1);
            apart.floorNeighborTest = InteriorElement.FloorNeighborTest.UsingRestCollidersBounds;
            InteriorElementsHelper.UpdateFloorWallNeighbors(building);
            Assert.Equal(new[] { floors[1], floors[3] }, apart.floorNeighbors);
            Assert.Contains(apart, floors[3].floorNeighbors);
            // floors[0] still has three neighbours, so the second run rebuilt its list rather than
            // adding to it.
            Assert.Equal(3, floors[0].floorNeighbors.Count);
        }

        [Fact]
        public void ToggleWallsCyclesTheVisibilityAndTellsListenersAfterTheChange()
        {
            var seen = new System.Collections.Generic.List<(WallsVisibility, WallsVisibility, float)>();
            // The listener records the value passed, the helper's current value and the global
            // shader float, all read during the call.
            WallsVisibilityHelper.onWallsVisibilityChanged += v => seen.Add((v, WallsVisibilityHelper.currentWallsVisibility, Shader.GetGlobalFloat("_WallsVisibility")));
            for (int i = 0; i < 3; i++)
            {
                // Starting from AllVisible, each call steps to PartlyHidden, then AllHidden, then
                // AllVisible again.
                WallsVisibilityHelper.ToggleWalls();
            }
            Assert.Equal(new[]
            {
                (WallsVisibility.PartlyHidden, WallsVisibility.PartlyHidden, 0.5f),
                (WallsVisibility.AllHidden, WallsVisibility.AllHidden, 0f),
                (WallsVisibility.AllVisible, WallsVisibility.AllVisible, 1f)
            }, seen);
        }

        [Fact]
        public void HoverLabelsFollowTheRendererTopAndTheMouse()
        {
            var camera = new GameObject("Camera").AddComponent<Camera>();
            // The tag lets this camera serve as the main camera the labels project through.
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 1, -10);
            InteriorElement target = Floor(new Vector3(0, 1, 0));
            var label = new GameObject("Label");
            label.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 40);
            var above = label.AddComponent<UIHoverAboveObject>();
            var clamped = new GameObject("Clamped");
            clamped.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 40);
            var edge = clamped.AddComponent<UIHoverAboveObject>();
            // Only this label is kept within the screen.
            SetField(edge, "keepWithinScreen", true);
            var cursor = new GameObject("Cursor");
            cursor.AddComponent<RectTransform>();
            // The cursor label sits at an offset of (12, −8) from the mouse.
            SetField(cursor.AddComponent<UIHoverRelativeToMouse>(), "offset", new Vector2(12, -8));
            Player.SetMousePosition(new Vector2(300, 200));
            Player.Frame();
            // With nothing to follow, the label stays at the origin.
            Assert.Equal(Vector3.zero, label.transform.position);

            above.SetObjectToFollow(target.transform);
            edge.SetObjectToFollow(target.transform);
            Player.Frame();
            // The tile's top (y 1) is level with the camera: the middle of the screen, 20 px lower.
            Near(new Vector3(960, 560, 10), label.transform.position);
            // The mouse at (300, 200) plus the offset (12, −8) gives (312, 192).
            Near(new Vector3(312, 192, 0), cursor.transform.position);

            // Far to the right the clamped label keeps its half width inside the screen.
            target.transform.position = new Vector3(40, 1, 0);
            Player.Frame();
            // The unclamped label follows the target off screen, past x 1920.
            Assert.True(label.transform.position.x > 1920);
            // Half of the 200 px width keeps the clamped label at 1920 − 100 = 1820.
            Near(new Vector3(1920 - 100, 560, 10), edge.transform.position);
        }
    }
}
