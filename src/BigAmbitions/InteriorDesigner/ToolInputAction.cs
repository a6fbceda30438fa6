/*
 * Steps of tool input passed to ProcessAction; SellTool acts on Perform, Hover and
 * StartAltBehavior, while TimeOfDayTool ignores every value.
 */
namespace BigAmbitions.InteriorDesigner
{
    public enum ToolInputAction
    {
        None = 0,
        StartPerforming = 1,
        Perform = 2,
        FinishPerforming = 3,
        Hover = 4,
        Interact = 5,
        Undo = 6,
        Redo = 7,
        StartSpecialBehavior = 8,
        StopSpecialBehavior = 9,
        Delete = 10,
        Cache = 11,
        StartAltBehavior = 12,
        Stop = 13,
    }
}
