using UnityEngine;

namespace BigAmbitions.Items
{
    /// <summary>
    /// Marks the ground under an item while it is being placed.
    /// </summary>
    public class GroundIndicator : MonoBehaviour
    {
        public Renderer renderer;
    }
}
