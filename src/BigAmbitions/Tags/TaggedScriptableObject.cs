using UnityEngine;

namespace BigAmbitions.Tags
{
    /// <summary>
    /// Base of the data assets that the editor's tag tools handle.
    /// </summary>
    public class TaggedScriptableObject : ScriptableObject
    {
    }
}
