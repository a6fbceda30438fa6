using UnityEngine;
using UnityEngine.CrashReportHandler;

namespace BigAmbitions.GameAnalytics
{
    public static class GameCrashReportHelper
    {
        /// <summary>
        /// This method will execute BEFORE scene is loaded
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void GateCrash()
        {
            // Runs at subsystem registration, before any scene loads, so no exception is captured
            // before consent is known.
            CrashReportHandler.enableCaptureExceptions = false;
        }
        
        /// <summary>
        /// Updates crash reporter setting based on analytics consent
        /// </summary>
        public static void ApplyCrashConsent()
        {
            // Call again whenever the player changes the tracking choice, or the startup-disabled
            // state stays in effect.
            CrashReportHandler.enableCaptureExceptions = UnityInitialization.Consent;
        }
    }
}
