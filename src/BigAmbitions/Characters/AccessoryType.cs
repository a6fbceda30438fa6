/*
 * Lists the two accessory types a character can have: hand and head.
 */
namespace BigAmbitions.Characters {
    public enum AccessoryType {
        Hand,
        Head,
    }
}
