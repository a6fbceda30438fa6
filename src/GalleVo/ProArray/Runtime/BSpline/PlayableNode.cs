using UnityEngine;

namespace GalleVo.ProArray.Runtime.BSpline
{
    /// <summary>
    /// A snapshot of one copy's pose.
    /// </summary>
    public class PlayableNode
    {
        public Vector3 position;
        public Quaternion rotation;

        public PlayableNode(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }
}
