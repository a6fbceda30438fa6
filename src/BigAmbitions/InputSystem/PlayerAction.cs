/*
 * Names the player actions; each one needs a key in InputActionHelper's bindings.
 */
namespace BigAmbitions.InputSystem
{
    public enum PlayerAction
    {
        PrimaryAction,
        RotateFurniture,
        InvertRotation,
        FreePlacement,
        RotateCamera,
        Cancel,
        Undo,
        Redo,
        Delete,
        SpecialBehavior,
        AltBehavior,
        Interact
    }
}
