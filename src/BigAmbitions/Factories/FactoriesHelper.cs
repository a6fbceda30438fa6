using System.Collections.Generic;
using BigAmbitions.Factories.Recipes;
using BigAmbitions.Factories.Workstations;
using BigAmbitions.Items;

namespace BigAmbitions.Factories
{
    public static class FactoriesHelper
    {
        public const string AddressableLabel = "FactoryRecipes";
        
        private static readonly Dictionary<string, List<string>> PossibleWorkstationsByMachine = new();
        private static readonly HashSet<string> AllIngredients = new();
        
        /// <summary>
        /// The list that stores all loaded <see cref="Recipe"/> assets.
        /// </summary>
        public static HashSet<Recipe> AllRecipes { get; private set; }

        /// <summary>
        /// Replaces all cached recipe data; the workstation cache is cleared too because its
        /// entries could point at a stale set.
        /// </summary>
        public static void OnRecipesLoaded(IList<Recipe> recipes)
        {
            PossibleWorkstationsByMachine.Clear();
            // Copying into a HashSet drops duplicate recipe assets from the loaded list.
            AllRecipes = new HashSet<Recipe>(recipes);
            
            // cache all ingredient items
            AllIngredients.Clear();
            foreach (var recipe in AllRecipes)
            {
                for (var i = 0; i < recipe.ingredients.Count; i++)
                {
                    AllIngredients.Add(recipe.ingredients[i].item);
                }
            }
        }
        
        /// <summary>
        /// Gets all possible workstations for the given itemName. Cached by all possible workstations before so it only ever needs to do one loop through all stations
        /// </summary>
        /// <param name="itemName">The item name.</param>
        /// <returns>A list of workstation types.</returns>
        public static List<string> GetPossibleWorkstations(string itemName)
        {
            // Cached results are returned as the same list instance, so callers must not modify
            // it.
            if (PossibleWorkstationsByMachine.TryGetValue(itemName, out var value))
            {
                return value;
            }
            
            var possibleWorkstations = new List<string>();
            var workstations = FactoryWorkstationHelper.GetPossibleWorkstations(itemName);
            
            // An empty result is not cached, so items with no workstations are looked up again on
            // every call.
            if (workstations.Count <= 0)
            {
                return possibleWorkstations;
            }
            
            for (var i = 0; i < workstations.Count; i++)
            {
                possibleWorkstations.Add(workstations[i].workstationType);
            }

            PossibleWorkstationsByMachine.Add(itemName, possibleWorkstations);

            return possibleWorkstations;
        }

        /// <summary>
        /// Only valid after OnRecipesLoaded has run; before that every item reports false.
        /// </summary>
        public static bool IsFactoryIngredient(string itemName) =>
            AllIngredients.Contains(itemName);
    }
}
