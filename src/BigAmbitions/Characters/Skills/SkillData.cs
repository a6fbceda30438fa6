/*
 * Holds one skill's settings as a ScriptableObject asset created from the editor menu; the class
 * only declares fields, and its attributes shape how the inspector edits them.
 */
using System.Collections.Generic;
using BigAmbitions.Tags;
using HGAttributes;
using NaughtyAttributes;
using UnityEngine;

namespace BigAmbitions.Characters.Skills {
    [CreateAssetMenu(menuName = "BigAmbitions/SkillData")]
    public class SkillData : TaggedScriptableObject {
        public string skillName;
        public float baseHourlyWage;
        /// <summary>
        /// Stored as a string, not a SkillData reference, and picked in the inspector from the
        /// entries under SkillHelper.AddressableLabel.
        /// </summary>
        [Header("Secondary skill")] 
        [AutocompleteDropdown(SkillHelper.AddressableLabel)]
        public string secondarySkill;
        /// <summary>
        /// Range on a 1 to 100 scale, 5 to 20 by default.
        /// </summary>
        [MinMaxSlider(1, 100)]
        public Vector2Int secondarySkillRange = new Vector2Int(5, 20);

        /// <summary>
        /// 1 by default.
        /// </summary>
        public float trainingCostMultiplier = 1;
        
        [Header("Skill icons")]
        public Sprite icon28;

        [Header("Associated color gradient")]
        public Gradient associatedColorGradient;

        [Header("Headhunter dealbreakers")]
        public List<string> possibleDealbreakers;
    }
}
