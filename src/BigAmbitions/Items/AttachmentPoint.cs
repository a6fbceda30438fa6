using UnityEngine;

namespace BigAmbitions.Items
{
    /// <summary>
    /// A point of an item that other items with a matching stackType can be placed on.
    /// </summary>
    public class AttachmentPoint : MonoBehaviour
    {
        public static readonly Color validColor = Color.green;

        public AttachmentPointType AttachmentPointType;
        public bool SnapPositionToAttachment;
        public bool SnapRotationToAttachment;

        public Color VisualizationColor { get; private set; }

        public void SetVisualizationColor(Color color)
        {
            VisualizationColor = color;
        }
    }
}
