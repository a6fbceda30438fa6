/*
 * Holds the current walls visibility mode, pushes it to shaders through the global float
 * _WallsVisibility, and notifies listeners on every change. The reset at subsystem registration
 * restores AllVisible and drops subscribers at the start of each play session.
 */
using System;
using BigAmbitions.InteriorDesigner;
using UnityEngine;

namespace Buildings.Indoors
{
    public static class WallsVisibilityHelper
    {
        public static WallsVisibility currentWallsVisibility;
        public static Action<WallsVisibility> onWallsVisibilityChanged;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticData()
        {
            currentWallsVisibility = WallsVisibility.AllVisible;
            onWallsVisibilityChanged = null;
        }

        /// <summary>
        /// Cycles the walls visibility: all visible, partly hidden, all hidden, then all visible again.
        /// </summary>
        public static void ToggleWalls()
        {
            // Example: from PartlyHidden, the next call switches to AllHidden and writes 0 to the
            // shader global. A value outside the three cases changes nothing.
            switch (currentWallsVisibility)
            {
                case WallsVisibility.AllVisible:
                    ToggleWalls(WallsVisibility.PartlyHidden);
                    break;
                case WallsVisibility.PartlyHidden:
                    ToggleWalls(WallsVisibility.AllHidden);
                    break;
                case WallsVisibility.AllHidden:
                    ToggleWalls(WallsVisibility.AllVisible);
                    break;
            }
        }

        public static void ToggleWalls(WallsVisibility wallsVisibility)
        {
            if (wallsVisibility == WallsVisibility.AllVisible)
            {
                Shader.SetGlobalFloat("_WallsVisibility", 1f);
            }
            else if (wallsVisibility == WallsVisibility.PartlyHidden)
            {
                Shader.SetGlobalFloat("_WallsVisibility", 0.5f);
            }
            else if (wallsVisibility == WallsVisibility.AllHidden)
            {
                Shader.SetGlobalFloat("_WallsVisibility", 0f);
            }

            // State and event still update for a value that none of the branches match; in that
            // case the shader global keeps its old value.
            currentWallsVisibility = wallsVisibility;
            onWallsVisibilityChanged?.Invoke(wallsVisibility);
        }
    }
}
