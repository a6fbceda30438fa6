/*
 * Named skill value. GetRoundedValue floors it, so 4.9 gives 4 and -0.5 gives -1.
 */
using System;
using UnityEngine;

namespace BigAmbitions.Characters.Skills {
    [Serializable]
    public class Skill {
        public string name;
        public float value;
        public int GetRoundedValue() => Mathf.FloorToInt(value);
    }
}
