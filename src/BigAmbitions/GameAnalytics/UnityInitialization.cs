/*
 * Reads the player's tracking consent from PlayerPrefs and starts Unity Services initialization
 * for a given environment.
 */
using Unity.Services.Core;
using UnityEngine;

namespace BigAmbitions.GameAnalytics
{
    public static class UnityInitialization
    {
        private const string EnvironmentKey = "com.unity.services.core.environment-name";
        
        /// <summary>
        /// True only when the stored value is exactly 1; a missing key reads as 0, meaning no
        /// consent.
        /// </summary>
        public static bool Consent => PlayerPrefs.GetInt("allowTracking") == 1;
        
        public static void Initialize(string environment)
        {
            var initializationOptions = new InitializationOptions();
            initializationOptions.SetOption(EnvironmentKey, environment);
            // The returned task is not awaited, so ShouldCollectData stays false and events are
            // dropped until initialization completes.
            UnityServices.InitializeAsync(initializationOptions);
        }
    }
}
