/*
 * Serializable choice for one appearance element: its type plus the ids of the chosen variant and
 * colour. Copy overwrites all three fields.
 */
using System;

namespace BigAmbitions.Characters.Appearance {
    [Serializable]
    public class AppearanceElementData {
        public AppearanceElementType type;
        public string variantId;
        public string colorId;

        public void Copy(AppearanceElementData data) {
            type = data.type;
            variantId = data.variantId;
            colorId = data.colorId;
        }
    }
}
