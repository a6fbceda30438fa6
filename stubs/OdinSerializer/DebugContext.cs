// Stand-in for OdinSerializer.DebugContext (outside serializer package): handed along to type binding.
namespace OdinSerializer
{
    /// <summary>
    /// Passed through binders with a type lookup. The callers only hand it along, so it carries nothing.
    /// </summary>
    public sealed class DebugContext
    {
    }
}
