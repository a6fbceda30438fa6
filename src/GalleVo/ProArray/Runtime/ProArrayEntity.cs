using UnityEngine;

namespace GalleVo.ProArray.Runtime
{
    /// <summary>
    /// Marks a copy made by ProArrayHandler.
    /// </summary>
    public class ProArrayEntity : MonoBehaviour
    {
    }
}
