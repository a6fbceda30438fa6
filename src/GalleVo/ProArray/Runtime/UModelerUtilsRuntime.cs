/*
 * An empty hook whose calls are compiled in only when either UModeler support symbol is defined.
 */
using System.Diagnostics;
using UnityEngine;

namespace GalleVo.ProArray.Runtime
{
    public static class UModelerUtilsRuntime
    {
        [Conditional("PROARRAY_UMODELER_SUPPORT")]
        [Conditional("PROARRAY_UMODELER_LITE_SUPPORT")]
        public static void BuildUModelerMesh(GameObject gameObject)
        {

        }
    }
}
