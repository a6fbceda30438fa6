/*
 * Checks the factory helpers against the recipe and workstation data loaded by Player.Start. It
 * covers which items are ingredients, which workstations a machine or an assembly machine with
 * given machines yields, recipe visuals, skill-scaled output, and the console switches for the
 * employee rule. The constructor resets and restarts the player before each test because the
 * helpers hold static state such as the employee flag.
 */
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.Factories;
using BigAmbitions.Factories.Employees;
using BigAmbitions.Factories.Recipes;
using BigAmbitions.Factories.Workstations;
using IngameDebugConsole;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FactoriesTests
    {
        public FactoriesTests()
        {
            Player.Reset();
            Player.Start();
        }

        /// <summary>
        /// Keeps workstation types in the order the helper returns them, so the assertions check
        /// order too.
        /// </summary>
        static string[] Types(IEnumerable<FactoryWorkstation> workstations) =>
            workstations.Select(w => w.workstationType).ToArray();

        /// <summary>
        /// Single throws if no recipe, or more than one, outputs that item.
        /// </summary>
        static Recipe RecipeFor(string output) => FactoriesHelper.AllRecipes.Single(r => r.output.item == output);

        [Fact]
        public void ConsoleCommandsSwitchTheEmployeeRequirement()
        {
            // The commands are run by name through the debug console, so this also checks that
            // they are registered.
            DebugLogConsole.ExecuteCommand("DisableFactoriesEmployeesRequirement");
            Assert.False(FactoriesEmployees.requireEmployees);
            DebugLogConsole.ExecuteCommand("EnableFactoriesEmployeesRequirement");
            Assert.True(FactoriesEmployees.requireEmployees);
        }

        [Fact]
        public void RecipesKnowIngredientsWorkstationsVisualsAndOutput()
        {
            Assert.True(FactoriesHelper.IsFactoryIngredient("Wood"));
            Assert.False(FactoriesHelper.IsFactoryIngredient("Chair"));

            List<string> lathe = FactoriesHelper.GetPossibleWorkstations("Lathe");
            Assert.Equal(new[] { "Furniture", "Woodworking" }, lathe);
            // A second call returns the same list object, so callers share it.
            Assert.Same(lathe, FactoriesHelper.GetPossibleWorkstations("Lathe"));
            Assert.Empty(FactoriesHelper.GetPossibleWorkstations("Wood"));

            Recipe table = RecipeFor("Table");
            RecipeMachineVisual visual = table.GetMachineVisual("Lathe");
            Assert.Equal(("Wood", "Wood"), (visual.inputItemName, visual.outputItemName));
            // A machine with no visual for this recipe gives an entry whose machineName is null,
            // rather than a null entry.
            Assert.Null(table.GetMachineVisual("Drill").machineName);

            // 5 screws: skill 0 gives 2.5, which rounds to even; skill 50 gives 3.75.
            Recipe screws = RecipeFor("Screws");
            // Skill 100 gives 5, and the 3.75 at skill 50 rounds to 4.
            Assert.Equal(new[] { 2, 4, 5 }, new[] { 0f, 50f, 100f }.Select(screws.GetScaledOutputAmount));
        }

        [Fact]
        public void WorkstationsAreFoundByMachinesTypeItemAndOutput()
        {
            string[] lathe = { "Lathe" };
            // An assembly table with only a lathe yields Woodworking; adding a paint sprayer and a
            // drill yields Furniture; no machines yields BasicAssembly.
            Assert.Equal("Woodworking", FactoryWorkstationHelper.GetWorkstation("AssemblyTable", lathe).workstationType);
            Assert.Equal("Furniture",
                FactoryWorkstationHelper.GetWorkstation("AssemblyTable", new[] { "PaintSprayer", "Lathe", "Drill" }).workstationType);
            Assert.Equal("BasicAssembly", FactoryWorkstationHelper.GetWorkstation("AssemblyTable", new string[0]).workstationType);
            // A Workbench with a lathe yields no workstation.
            Assert.Null(FactoryWorkstationHelper.GetWorkstation("Workbench", lathe));

            Assert.Equal("MetalWorking", FactoryWorkstationHelper.GetWorkstation("MetalWorking").workstationType);
            Assert.Null(FactoryWorkstationHelper.GetWorkstation(""));
            Assert.Null(FactoryWorkstationHelper.GetWorkstation("Removed"));

            // Most production machines first, whatever the load order.
            Assert.Equal(new[] { "Furniture", "Woodworking", "BasicAssembly" },
                Types(FactoryWorkstationHelper.GetWorkstationsByAssemblyMachine("AssemblyTable")));
            Assert.Equal(new[] { "MetalWorking" }, Types(FactoryWorkstationHelper.GetPossibleWorkstations("Drill")));
            Assert.Empty(FactoryWorkstationHelper.GetPossibleWorkstations("Steel"));
            // Steel is known but has no workstations, while Sofa is not known at all, so the
            // lookup throws.
            Assert.Throws<KeyNotFoundException>(() => FactoryWorkstationHelper.GetPossibleWorkstations("Sofa"));

            var (workstation, recipe) = FactoryWorkstationHelper.GetWorkstationAndRecipeByOutputItem("Chair");
            Assert.Equal(("Furniture", "Chair"), (workstation.workstationType, recipe.output.item));
            // An item that no recipe makes gives a pair of nulls.
            Assert.Equal((null, null), FactoryWorkstationHelper.GetWorkstationAndRecipeByOutputItem("Paint"));

            // Every type is listed, in alphabetical order here.
            Assert.Equal(new[] { "BasicAssembly", "Furniture", "MetalWorking", "Woodworking" },
                FactoryWorkstationHelper.GetWorkstationTypes());
        }
    }
}
