using BigAmbitions.HelperScripts.Data.Static.Constants;
using BigAmbitions.HelperScripts.Data.Static.Enums;
using HGExtensions;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    /// <summary>
    /// Neighbors marks the mode that works on adjacent surfaces as well as the target.
    /// </summary>
    public enum PaintMode
    {
        Default,
        Neighbors
    }
}
