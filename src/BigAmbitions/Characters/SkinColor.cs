/*
 * Asset holding one skin colour as a Color32, created from the asset menu.
 */
using UnityEngine;

namespace BigAmbitions.Characters {
    [CreateAssetMenu(menuName = "BigAmbitions/Characters/SkinColor")]
    public class SkinColor : ScriptableObject {
        public Color32 color;
    }
}
