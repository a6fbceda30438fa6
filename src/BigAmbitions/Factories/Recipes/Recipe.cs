using System;
using System.Collections.Generic;
using Extensions;
using NaughtyAttributes;
using UnityEngine;

namespace BigAmbitions.Factories.Recipes
{
    [CreateAssetMenu(menuName = "BigAmbitions/Factories/Recipe")]
    public class Recipe : ScriptableObject
    {
        [ReadOnly]
        public string id = UuidHelper.GenerateBase64Uuid();

        public List<RecipeItem> ingredients;
        public RecipeItem output;
        public List<RecipeMachineVisual> machineVisuals;
     
        /// <summary>
        /// Gets the <see cref="RecipeMachineVisual"/> given the machine's ItemName (stored in <see cref="BigAmbitions.Items.Item"/>).
        /// </summary>
        public RecipeMachineVisual GetMachineVisual(string machineItemName)
        {
            // Returns the default struct, with null names, when no visual matches, rather than
            // null.
            return machineVisuals.Find((RecipeMachineVisual visual) => visual.machineName == machineItemName);
        }

        /// <summary>
        /// Skill maps linearly to a 50% to 100% yield for skill 0 to 100, e.g. 10 units at skill 50
        /// gives 10 * 0.75 = 7.5, rounded to 8.
        /// </summary>
        public int GetScaledOutputAmount(float employeeFactorySkill)
        {
            var scalar = (((employeeFactorySkill / 2f) + 50f) / 100f);
            // Math.Round uses banker's rounding, so 2.5 becomes 2 while 3.5 becomes 4.
            return (int)Math.Round(output.amount * scalar);
        }
    }

    /// <summary>
    /// The struct stores a reference to an item, and the amount of that item that is required.
    /// </summary>
    [Serializable]
    public struct RecipeItem
    {
        public string item;
        public int amount;

        public RecipeItem(string item, int amount)
        {
            this.item = item;
            this.amount = amount;
        }
    }
    
    /// <summary>
    /// The struct stores what item must appear in the machine! There can only be one input/output item per machine.
    /// </summary>
    [Serializable]
    public struct RecipeMachineVisual
    {
        public string machineName;
        public string inputItemName;
        public string outputItemName;
        
        public Color shaderColorA;
        public Color shaderColorB;

        public RecipeMachineVisual(string machineName, string inputItemName, string outputItemName, Color shaderColorA = default, Color shaderColorB = default)
        {
            this.machineName = machineName;
            this.inputItemName = inputItemName;
            this.outputItemName = outputItemName;
            this.shaderColorA = shaderColorA;
            this.shaderColorB = shaderColorB;
        }
    }
}
