/*
 * Asset holding the array of sample citizens that CharacterNames loads to build its name pools.
 */
using UnityEngine;

namespace AI.Citizens {
    [CreateAssetMenu(fileName = "CitizenData", menuName = "BigAmbitions/Citizens/CitizenDataExamples", order = 0)]
    public class CitizenDataExamples : ScriptableObject {
        public CitizenDataExample[] examples;
    }
}
