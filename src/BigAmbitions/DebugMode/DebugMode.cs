/*
 * Declares a debug-mode enum whose only value is DeveloperMode.
 */
namespace BigAmbitions.DebugMode
{
    public enum DebugMode
    {
        DeveloperMode
    }
}
