/*
 * Asset tying one CharacterEmojiName to its icon, background and modifier sprites and a
 * localization key. The enum field gets a searchable dropdown in the inspector.
 */
using RoboRyanTron.SearchableEnum;
using UnityEngine;

namespace Characters.EmojiSystem {
    [CreateAssetMenu(fileName = "CharacterEmoji", menuName = "BigAmbitions/CharacterEmoji", order = 0)]
    public class CharacterEmoji : ScriptableObject {
        [SearchableEnum] public CharacterEmojiName characterEmojiName;
        public Sprite icon;
        public Sprite background;
        public Sprite modifierIcon;
        public string localizationKey;
    }
}
