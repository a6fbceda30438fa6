/*
 * Gates analytics on player consent and Unity Services initialization. It starts data collection
 * or requests deletion through AnalyticsService only when services are initialized.
 */
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;

namespace BigAmbitions.GameAnalytics
{
    public static class GameAnalyticsHelper
    {
        /// <summary>
        /// Set true only by StartCollectingData after collection has started. GameAnalytics reads
        /// it so collection is started once.
        /// </summary>
        public static bool isCollectingData;

        public static bool ShouldCollectData => UnityInitialization.Consent && UnityServices.State == ServicesInitializationState.Initialized;

        public static void StartCollectingData()
        {
            if (UnityServices.State != ServicesInitializationState.Initialized)
            {
                Debug.LogError("Unity Services are not initialized, collecting data is not possible");
                return;
            }

            if (!UnityInitialization.Consent)
            {
                Debug.Log("Player did not give consent to collect data");
                return;
            }

            AnalyticsService.Instance.StartDataCollection();
            isCollectingData = true;
        }

        /// <summary>
        /// Checks only initialization, not consent, so deletion can be requested after the player
        /// withdraws consent.
        /// </summary>
        public static void RequestDataDeletion()
        {
            if (UnityServices.State != ServicesInitializationState.Initialized)
            {
                Debug.LogError("Unity Services are not initialized, data deletion is not possible");
                return;
            }

            AnalyticsService.Instance.RequestDataDeletion();
        }
    }
}
