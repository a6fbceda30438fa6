/*
 * Drives the interior designer through a test scene that clicks tool buttons, hovers, presses,
 * releases and sends keys. Each test then checks the controller balance (1000 at the start), each
 * element's committed preset and the colour its material currently shows. Wall and floor painting
 * are covered with previews, prices, refunds and undo or redo through Z and Y. The eyedropper,
 * palette, time-of-day and save-blueprint tools, tool switching and the revertible-action history
 * are covered too. Shown reads the live material, so it exposes previews and restored materials
 * that the committed preset id does not.
 */
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.InteriorDesigner;
using BigAmbitions.InteriorDesigner.Tools;
using BigAmbitions.Items;
using UnityEngine;
using Example;
using Xunit;
using static Example.DesignerScene;
using static Game.Tests.Logs;
using IInteriorDesignerTool = BigAmbitions.InteriorDesigner.Tools.IInteriorDesignerTool;

namespace Game.Tests
{
    public class DesignerTests
    {
        /// <summary>
        /// A fresh scene per test, since xUnit creates a new instance each time; it is not readonly
        /// so the warehouse test can swap in another scene, which Controller then follows.
        /// </summary>
        private DesignerScene scene = new DesignerScene();

        private InteriorDesignerController Controller => scene.Controller;

        /// <summary>
        /// The colour of the first shared material's _BaseColor, which changes during a hover
        /// preview before any preset is committed.
        /// </summary>
        private static Color Shown(InteriorElement element) => element.elementRenderer.sharedMaterials[0].GetColor("_BaseColor");

        /// <summary>
        /// The colour a preset variant should display, taken from the preset's first material data.
        /// </summary>
        private static Color Variant(string preset, int index) =>
            BigAmbitions.InteriorDesigner.InteriorElements.InteriorElementsHelper.PresetsDictionary[preset].variants[index].materialData[0].color;

        private void OpenWallToolWith(string preset, int colorIndex)
        {
            // The tool is opened through its button, as a player would, before the preset and
            // colour index are chosen.
            scene.ClickButton(ToolName.Wall);
            Controller.SelectPreset(preset, colorIndex);
        }

        [Fact]
        public void PaintingWallsPreviewsChargesOnceAndUndoes()
        {
            OpenWallToolWith("WallTiles", 1);
            // Hovering alone logs the price of 6, shows the overlay and previews the tile colour
            // on the hovered panel.
            string log = Log(() => scene.Hover(Face(scene.Walls[0])));
            Assert.Contains("Price: 6", log);
            Assert.True(scene.Overlay.activeSelf);
            Assert.Equal(Variant("WallTiles", 1), Shown(scene.Walls[0]));

            // A drag over two panels and back paints each once, as one step.
            scene.Press();
            // Press, then moving over the second panel and back to the first, forms one stroke
            // ended by Release.
            scene.Hover(Face(scene.Walls[1]));
            scene.Hover(Face(scene.Walls[0]));
            scene.Release();
            // Two panels at 6 each: 1000 - 12 = 988; returning to the first panel does not charge
            // it again, and the third panel is untouched.
            Assert.Equal(988f, Controller.balance);
            Assert.Equal(new[] { "WallTiles", "WallTiles", "WallPaint" }, scene.Walls.Select(PresetId));
            Assert.False(scene.Overlay.activeSelf);

            // Z reverts both panels and the charge in one step, and Y replays them.
            scene.Key(KeyCode.Z);
            Assert.Equal(1000f, Controller.balance);
            Assert.All(scene.Walls, w => Assert.Equal("WallPaint", PresetId(w)));
            scene.Key(KeyCode.Y);
            Assert.Equal(988f, Controller.balance);
            Assert.Equal("WallTiles", PresetId(scene.Walls[1]));

            // Painting back to the original refunds what was charged.
            Controller.SelectPreset("WallPaint", 0);
            // 988 + 6 = 994, the price that was charged for the second panel.
            scene.Click(Face(scene.Walls[1]));
            Assert.Equal(994f, Controller.balance);
        }

        [Fact]
        public void NeighborsModePaintsTheFloorAreaBetweenPressAndCurrentTile()
        {
            // Neighbors mode is set on the floor tool itself through a cast after the tool is
            // opened.
            scene.ClickButton(ToolName.Floor);
            ((InteriorElementTool)Controller.GetTool(ToolName.Floor)).paintMode = PaintMode.Neighbors;
            Controller.SelectPreset("FloorCarpet", 0);
            scene.Hover(Face(scene.Floors[0]));
            scene.Press();
            // Pressing alone changes nothing; the area appears as a preview on every floor tile
            // once the pointer reaches the fourth one.
            Assert.Equal("FloorWood", PresetId(scene.Floors[3]));
            scene.Hover(Face(scene.Floors[3]));
            Assert.All(scene.Floors, f => Assert.Equal(Variant("FloorCarpet", 0), Shown(f)));
            scene.Release();
            Assert.All(scene.Floors, f => Assert.Equal("FloorCarpet", PresetId(f)));
            // The area costs 20 in total, charged only at release.
            Assert.Equal(980f, Controller.balance);
        }

        [Fact]
        public void SpecialBehaviourPaintsTheConnectedSurfaceWithTheSamePreset()
        {
            scene.Walls[2].SetMaterialPreset(BigAmbitions.InteriorDesigner.InteriorElements.InteriorElementsHelper.PresetsDictionary["WallPaint"], 0, 1);
            OpenWallToolWith("WallTiles", 0);
            // Holding LeftShift during the click selects the special behaviour.
            Player.KeyDown(KeyCode.LeftShift);
            scene.Click(Face(scene.Walls[0]));
            Player.KeyUp(KeyCode.LeftShift);
            Player.Frame();
            // The third panel has another colour, so the surface ends before it.
            Assert.Equal(new[] { "WallTiles", "WallTiles", "WallPaint" }, scene.Walls.Select(PresetId));
            // Two panels at 6: 1000 - 12 = 988.
            Assert.Equal(988f, Controller.balance);
        }

        [Fact]
        public void TooLittleMoneyRefusesTheStepAndRestoresTheMaterials()
        {
            Controller.balance = 5f;
            OpenWallToolWith("WallTiles", 1);
            // 5 is below the price of 6, so the click and the hover away leave no charge, no
            // committed change and the original paint showing.
            scene.Click(Face(scene.Walls[0]));
            scene.Hover(new Vector3(0.5f, 0f, -2f));
            Assert.Equal(5f, Controller.balance);
            Assert.Equal("WallPaint", PresetId(scene.Walls[0]));
            Assert.Equal(Variant("WallPaint", 0), Shown(scene.Walls[0]));
            // No step was recorded, so Z changes nothing.
            scene.Key(KeyCode.Z);
            Assert.Equal(5f, Controller.balance);
        }

        [Fact]
        public void RefundsArePricedAgainstTheOriginalDataOutsideTheBlueprintCreator()
        {
            OpenWallToolWith("WallTiles", 0);
            scene.Click(Face(scene.Walls[0]));
            Controller.SelectPreset("WallTiles", 1);
            scene.Click(Face(scene.Walls[0]));
            // Original paint, current tiles at 6, new tiles at 6: the current price comes back.
            Assert.Equal(994f, Controller.balance);

            // The flag is set on the controller directly, and it changes how the next refund is
            // priced.
            Controller.isBlueprintCreatorMode = true;
            Controller.SelectPreset("WallPaint", 1);
            scene.Click(Face(scene.Walls[0]));
            // In the blueprint creator only the price difference counts: 2 - 6.
            Assert.Equal(998f, Controller.balance);
        }

        [Fact]
        public void AStrokeCutShortByAnotherToolIsRevertedAndNotRecorded()
        {
            OpenWallToolWith("WallTiles", 1);
            scene.Hover(Face(scene.Walls[0]));
            scene.Press();
            scene.ClickButton(ToolName.Floor);
            // Opening another tool mid-press cancels the stroke: the wall shows its old paint
            // again and no money is taken.
            Assert.Equal(ToolName.Floor, Controller.CurrentToolName);
            Assert.Equal(Variant("WallPaint", 0), Shown(scene.Walls[0]));
            Assert.Equal(1000f, Controller.balance);
        }

        [Fact]
        public void TheWallToolIsRefusedInAWarehouse()
        {
            scene = new DesignerScene(warehouse: true);
            // The refusal only logs its message key and leaves no tool selected.
            string log = Log(() => scene.ClickButton(ToolName.Wall));
            Assert.Contains("interior_designer_cannot_use_wall_tool_in_warehouse", log);
            Assert.Equal(ToolName.None, Controller.CurrentToolName);
        }

        [Fact]
        public void EyedropperCopiesAnItemsColoursAndPastesThemAsOneStep()
        {
            ItemController source = scene.Item("Chair", new Vector3(-1f, 0f, 0f));
            ItemController target = scene.Item("Chair", new Vector3(2f, 0f, 0f));
            // Three chairs: only source gets a custom colour, on Channel2, so clicking plain gives
            // the no-colours message.
            ItemController plain = scene.Item("Chair", new Vector3(-2.5f, 0f, -1.5f));
            source.GetItemInstance().customColors.Add(new CustomColor { channel = CustomColorChannel.Channel2, color = Color.red });
            scene.ClickButton(ToolName.Eyedropper);

            string log = Log(() => scene.Click(plain.transform.position + Vector3.up * 0.5f));
            Assert.Contains("interior_designer_no_custom_colors", log);
            scene.Click(source.transform.position + Vector3.up * 0.5f);
            scene.Click(target.transform.position + Vector3.up * 0.5f);
            // The one copied colour goes to the first supported channel.
            CustomColor pasted = Assert.Single(target.GetItemInstance().customColors);
            Assert.Equal(CustomColorChannel.Channel1, pasted.channel);
            Assert.Equal(Color.red, pasted.color.color);

            // Z removes the pasted colour; Escape keeps the eyedropper selected but stops it from
            // blocking mouse movement.
            scene.Key(KeyCode.Z);
            Assert.Empty(target.GetItemInstance().customColors);
            scene.Key(KeyCode.Escape);
            Assert.Equal(ToolName.Eyedropper, Controller.CurrentToolName);
            Assert.False(Controller.GetTool(ToolName.Eyedropper).BlockMouseMoveInput());
        }

        [Fact]
        public void EyedropperOnAWallWithNothingSelectedOpensTheWallToolWithItsPreset()
        {
            scene.Walls[1].SetMaterialPreset(BigAmbitions.InteriorDesigner.InteriorElements.InteriorElementsHelper.PresetsDictionary["WallTiles"], 0, 1);
            scene.ClickButton(ToolName.Eyedropper);
            // With nothing selected, clicking a wall switches to the wall tool and stores its
            // preset and colour index in static fields; the index read back is 1, as passed last
            // to SetMaterialPreset above.
            scene.Click(Face(scene.Walls[1]));
            Assert.Equal(ToolName.Wall, Controller.CurrentToolName);
            Assert.Equal("WallTiles", InteriorElementTool.selectedPresetId);
            Assert.Equal(1, InteriorElementTool.selectedPresetColorIndex);
        }

        [Fact]
        public void PaletteOpensForItemsWithColourOptionsAndRecordsTheChosenColours()
        {
            ItemController chair = scene.Item("Chair", new Vector3(-1f, 0f, 0f));
            ItemController table = scene.Item("Table", new Vector3(2f, 0f, 0f));
            scene.ClickButton(ToolName.Palette);
            IInteriorDesignerTool palette = Controller.GetTool(ToolName.Palette);

            // The table has no colour options, so the palette logs a message and leaves mouse
            // movement unblocked.
            Assert.Contains("itemcustomizer_no_colors_options", Log(() => scene.Click(table.transform.position + Vector3.up * 0.5f)));
            Assert.False(palette.BlockMouseMoveInput());
            scene.Click(chair.transform.position + Vector3.up * 0.5f);
            // After a chair is clicked, the palette blocks mouse movement.
            Assert.True(palette.BlockMouseMoveInput());

            // OnColorChosen is static; the chosen colours are recorded as one undoable step, which
            // Z removes.
            PaletteTool.OnColorChosen(0, new List<CustomizableColor>
            {
                new CustomizableColor { channel = CustomColorChannel.Channel1, newColor = Color.blue, initialColor = Color.clear }
            });
            Assert.Equal(Color.blue, chair.GetItemInstance().customColors.Single().color.color);
            scene.Key(KeyCode.Z);
            Assert.Empty(chair.GetItemInstance().customColors);
        }

        [Fact]
        public void TimeOfDayReachesItsListenersAndSaveBlueprintRecordsNothing()
        {
            float hour = -1f;
            // The handler is added to a static event and receives the hour unchanged.
            TimeOfDayTool.onEnvironmentPeriodChanged += h => hour = h;
            TimeOfDayTool.OnHourChanged(18.5f);
            Assert.Equal(18.5f, hour);

            scene.ClickButton(ToolName.SaveBlueprint);
            // With the save-blueprint tool, a click on a wall changes nothing and leaves nothing
            // to undo.
            scene.Click(Face(scene.Walls[0]));
            scene.Key(KeyCode.Z);
            Assert.Equal(1000f, Controller.balance);
            Assert.Equal("WallPaint", PresetId(scene.Walls[0]));
        }

        [Fact]
        public void ToolButtonsSelectAndHighlightAndClearTheChainedTool()
        {
            // The chained tool is static; choosing a tool by its button resets it to None.
            IInteriorDesignerTool.toolToOpenAfterUsage = ToolName.Hand;
            scene.ClickButton(ToolName.Palette);
            Assert.Equal(ToolName.Palette, Controller.CurrentToolName);
            Assert.Equal(ToolName.None, IInteriorDesignerTool.toolToOpenAfterUsage);
            var buttons = Object.FindObjectsByType<ToolButton>(FindObjectsSortMode.InstanceID);
            // Only the current tool's button has its Selected child active.
            Assert.Equal(new[] { ToolName.Palette }, buttons.Where(b => b.transform.Find("Selected").gameObject.activeSelf).Select(b => b.toolName));

            // Without paintable walls, the floor tool can still be left.
            foreach (InteriorElement wall in scene.Walls) wall.gameObject.SetActive(false);
            scene.ClickButton(ToolName.Floor);
            scene.ClickButton(ToolName.Palette);
            Assert.Equal(ToolName.Palette, Controller.CurrentToolName);
        }

        [Fact]
        public void ACompositeThatFailsHalfWayUndoesTheDonePartAndANewActionClearsRedo()
        {
            ItemController chair = scene.Item("Chair", Vector3.zero);
            var red = new List<CustomizableColor> { new CustomizableColor { channel = CustomColorChannel.Channel1, newColor = Color.red, initialColor = Color.clear } };
            // The second action, with -1, fails, so the composite undoes the first and the chair
            // ends with no colour.
            Controller.Execute(new CompositeRevertibleAction(new ColoringRevertibleAction(0, red), new ColoringRevertibleAction(-1, red)));
            Assert.Empty(chair.GetItemInstance().customColors);

            Controller.Execute(new ColoringRevertibleAction(0, red));
            Controller.Undo();
            // Executing a new action after Undo clears the redo history, so Redo cannot bring back
            // the red.
            Controller.Execute(new ColoringRevertibleAction(0, new List<CustomizableColor>()));
            Controller.Redo();
            Assert.Empty(chair.GetItemInstance().customColors);
        }
    }
}
