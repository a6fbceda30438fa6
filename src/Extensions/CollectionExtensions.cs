using System.Collections.Generic;

namespace Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// A uniformly chosen element, drawn with the engine's random generator.
        /// </summary>
        public static T GetRandom<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
