/*
 * Names each interior designer tool by a fixed integer value, with None as the default zero.
 */
namespace BigAmbitions.InteriorDesigner
{
    public enum ToolName
    {
        None = 0,
        Sell = 1,
        Floor = 2,
        Wall = 3,
        Security = 4,
        TimeOfDay = 5,
        Queue = 6,
        SaveBlueprint = 7,
        Palette = 8,
        Eyedropper = 9,
        Hand = 10,
        Producer = 11,
        Furniture = 12,
        Duplicate = 13,
        Package = 14
    }
}
