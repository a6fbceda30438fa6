using UnityEngine;

namespace Helpers
{
    public static class MathHelper
    {
        /// <summary>
        /// Rounds x and z to the nearest multiple of step; y is kept.
        /// </summary>
        public static Vector3 RoundVectorToNextValue(Vector3 vector, float step)
        {
            return new Vector3(Mathf.RoundToInt(vector.x / step) * step, vector.y, Mathf.RoundToInt(vector.z / step) * step);
        }
    }
}
