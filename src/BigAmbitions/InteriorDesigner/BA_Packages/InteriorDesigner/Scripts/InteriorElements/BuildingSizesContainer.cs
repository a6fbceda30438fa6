/*
 * An empty MonoBehaviour plus a serializable record of material index, preset id and color index,
 * held in arrays by InteriorElementPresetData.
 */
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.BA_Packages.InteriorDesigner.Scripts.InteriorElements
{
    public class BuildingSizesContainer : MonoBehaviour
    {
    }

    [System.Serializable]
    public class MaterialIndexDataSimplified
    {
        public int materialIndex;
        public string presetId;
        public int colorIndex;
    }
}
