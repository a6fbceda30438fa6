/*
 * Sends the free placement event to analytics only on the first TrackFreePlacement call. A static
 * flag blocks later calls and is reset at subsystem registration, so a new play session reports
 * again.
 */
using UnityEngine;

namespace BigAmbitions.PlacementSystem
{
    /// <summary>
    /// Reports the use of free placement once per session.
    /// </summary>
    public static class FreePlacementAnalyticsTracker
    {
        private const string FreePlacementAction = "free_placement";
        private static bool Tracked;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticData()
        {
            Tracked = false;
        }

        public static void TrackFreePlacement()
        {
            if (Tracked)
            {
                return;
            }
            Tracked = true;
            GameAnalytics.GameAnalytics.TrackAltUsage(FreePlacementAction);
        }
    }
}
