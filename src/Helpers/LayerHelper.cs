/*
 * Pairs each physics layer index with its one-bit mask, so a mask can test a single layer, or
 * masks ORed together can test several at once.
 */
namespace Helpers
{
    /// <summary>
    /// The physics layers of the game's objects and their masks.
    /// </summary>
    public static class LayerHelper
    {
        public const int GroundLayerIndex = 8;
        public const int WallsLayerIndex = 9;
        public const int WallPlacementLayerIndex = 10;
        public const int GuidersLayerIndex = 11;
        public const int InteractiveItemsLayerIndex = 12;
        public const int HumanLayerIndex = 13;
        public const int VehiclesLayerIndex = 14;
        public const int GroundUnplacableLayerIndex = 15;

        /// <summary>
        /// Each mask sets only the bit at its layer's index: ground, on layer 8, gives 1 &lt;&lt; 8
        /// = 256, and groundLayerMask | wallsLayerMask gives 256 + 512 = 768.
        /// </summary>
        public const int groundLayerMask = 1 << GroundLayerIndex;
        public const int wallsLayerMask = 1 << WallsLayerIndex;
        public const int wallPlacementLayerMask = 1 << WallPlacementLayerIndex;
        public const int guidersLayerMask = 1 << GuidersLayerIndex;
        public const int interactiveItemsAndOutlinedLayerMask = 1 << InteractiveItemsLayerIndex;
        public const int humanLayerMask = 1 << HumanLayerIndex;
        public const int vehiclesMask = 1 << VehiclesLayerIndex;
        public const int groundUnplacableLayerMask = 1 << GroundUnplacableLayerIndex;
    }
}
