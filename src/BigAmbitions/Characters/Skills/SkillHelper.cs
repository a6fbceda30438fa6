/*
 * Static registry of SkillData keyed by skill name, filled by OnSkillDataLoaded and queried by
 * name or by Skill.
 */
using System.Collections.Generic;
using HGAttributes;
using UnityEngine;

namespace BigAmbitions.Characters.Skills {
    public static class SkillHelper {
        public const string AddressableLabel = "Skills";
        static readonly Dictionary<string, SkillData> Skills = new Dictionary<string, SkillData>();
        
        [AutocompleteProvider(AddressableLabel)]
        public static IEnumerable<string> AllSkillNames => Skills.Keys;

        /// <summary>
        /// Replaces the whole registry. A duplicate skillName makes Add throw, leaving only the
        /// entries added before it.
        /// </summary>
        public static void OnSkillDataLoaded(IList<SkillData> skillData) {
            Skills.Clear();
            Skills.EnsureCapacity(skillData.Count);
            foreach (SkillData data in skillData) {
                Skills.Add(data.skillName, data);
            }
        }

        public static SkillData GetData(string skillName) {
            // Returns the default value instead of throwing for an unknown name.
            return Skills.GetValueOrDefault(skillName);
        }

        public static SkillData GetData(Skill skill) {
            return Skills.GetValueOrDefault(skill.name);
        }
    }
}
