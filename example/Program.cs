using System;
using BigAmbitions.InteriorDesigner;
using BigAmbitions.Items;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Plays the host: starts the game and loads a small building into the scene, then feeds the
    /// designer a short scripted input over frames and prints what changed.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var scene = new DesignerScene();
            InteriorDesignerController designer = scene.Controller;
            ItemController chair = scene.Item("Chair", new Vector3(-1.5f, 0f, 0f));
            scene.Item("Shelf", new Vector3(2.5f, 0f, 1f));
            scene.Item("Box", new Vector3(2.5f, 0f, -1f));
            Step("Scene loaded", designer);

            scene.ClickButton(ToolName.Wall);
            // What the wall preset panel does when a preset and colour are picked.
            designer.SelectPreset("WallTiles", 1);
            scene.Click(DesignerScene.Face(scene.Walls[1]));
            Step($"Painted the middle wall: {DesignerScene.PresetId(scene.Walls[1])}, colour {DesignerScene.ColorIndex(scene.Walls[1])}", designer);

            scene.ClickButton(ToolName.Hand);
            scene.Click(chair.transform.position + Vector3.up * 0.5f);
            scene.Click(new Vector3(1f, 0f, 0.5f));
            Player.Frame(60);
            Step($"Moved the chair to {chair.transform.position}", designer);

            scene.Key(KeyCode.Z);
            Player.Frame(60);
            Step($"Undo put the chair back at {chair.transform.position}", designer);

            scene.ClickButton(ToolName.Sell);
            scene.Click(chair.transform.position + Vector3.up * 0.5f);
            Step($"Sold the chair (shown: {chair.gameObject.activeSelf})", designer);
        }

        private static void Step(string what, InteriorDesignerController designer)
        {
            Console.WriteLine($"== {what}; balance {designer.balance}");
        }
    }
}
