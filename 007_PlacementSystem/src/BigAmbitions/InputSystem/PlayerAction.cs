namespace BigAmbitions.InputSystem
{
    public enum PlayerAction
    {
        PrimaryAction,
        RotateFurniture,
        InvertRotation,
        FreePlacement,
        RotateCamera
    }
}
