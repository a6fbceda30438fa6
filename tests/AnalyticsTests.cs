/*
 * Checks analytics and crash-report consent against a recording analytics service. Each test
 * resets the player, stores an allowTracking preference and starts the player. It then calls the
 * tracking helpers and inspects the recorded events, the collection state, deletion requests or
 * the crash-capture flag. Consent is read when Player.Start runs, so Start writes the preference
 * first. A static flag filled by a load-time hook shows what exception capture was while the game
 * was starting.
 */
using System;
using System.Linq;
using BigAmbitions.GameAnalytics;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.CrashReportHandler;
using Xunit;
using static Game.Tests.Logs;

namespace Game.Tests
{
    public class AnalyticsTests
    {
        /// <summary>
        /// The crash test sets this to true before Start, so a false value afterwards proves
        /// RecordCapture ran during startup and saw exception capture still off.
        /// </summary>
        static bool captureAfterRegistration;

        // Runs between the subsystem registration and the game start, as the engine's next load type.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterAssembliesLoaded)]
        static void RecordCapture() => captureAfterRegistration = CrashReportHandler.enableCaptureExceptions;

        /// <summary>
        /// xUnit builds a new instance per test while static state persists, so the constructor
        /// resets the player and clears the helper's collecting flag, leaving analytics
        /// uninitialized until a test calls Start.
        /// </summary>
        public AnalyticsTests()
        {
            Player.Reset();
            GameAnalyticsHelper.isCollectingData = false;
        }

        /// <summary>
        /// 1 grants consent and 0 refuses it; it is written before Player.Start because
        /// initialization reads it there.
        /// </summary>
        static void Start(int allowTracking)
        {
            PlayerPrefs.SetInt("allowTracking", allowTracking);
            Player.Start();
        }

        /// <summary>
        /// One line per recorded event in the form name {key=value, ...}, which the first test
        /// compares verbatim.
        /// </summary>
        static string Events() => string.Join("\n", AnalyticsService.Instance.RecordedEvents);

        [Fact]
        public void EveryTrackMethodRecordsItsEventWithConsent()
        {
            Start(1);
            string log = Log(() =>
            {
                GameAnalytics.TrackAgeChange(30);
                GameAnalytics.TrackEnterBuilding("1 Main St", "Shop", "Van");
                // Unlike TrackEnterBuilding, this keeps the vehicle name untrimmed: " Van " is
                // recorded as " Van ".
                GameAnalytics.TrackEnterVehicle(" Van ");
                GameAnalytics.TrackStartObjective("o1", 2, "08:00");
                GameAnalytics.TrackCompleteObjective("o1", 3, "09:30");
                GameAnalytics.TrackOpenHelpSystem();
                GameAnalytics.TrackOpenBrowseInventory("1 Main St");
                GameAnalytics.TrackOpenBizmanInsightYesterdayGraphFilter();
                GameAnalytics.TrackOpenNotificationPanel();
                GameAnalytics.TrackAltUsage("rotate");
                GameAnalytics.TrackUsedDifficultyPreset();
                GameAnalytics.TrackChangeHaircut();
                GameAnalytics.TrackPlasticSurgery();
                GameAnalytics.TrackPurchaseVehicle("Van", 4);
                GameAnalytics.TrackBuyJerryCan("2 Dock Rd");
                // The jobType deliveryDriver is added by the method itself; only the state and
                // score are passed in.
                GameAnalytics.TrackDeliveryJob("completed", 12);
            });
            Assert.Equal(string.Join("\n",
                "has_aged {age=30}",
                "city_enter_building {Address=1 Main St, buildingType=Shop, vehicleName=Van}",
                "city_enter_vehicle {vehicleName= Van }",
                "objective_start {objectiveId=o1, day=2, time=08:00}",
                "objective_complete {objectiveId=o1, day=3, time=09:30}",
                "ui_open_help_system {}",
                "ui_open_browse_inventory {Address=1 Main St}",
                "ui_open_bizman_insight_yesterday_graph_filter {}",
                "ui_open_notification_panel {}",
                "alt_usage {action=rotate}",
                "ui_used_difficulty_preset_system {}",
                "service_change_haircut {}",
                "service_plastic_surgery {}",
                "service_purchase_vehicle {vehicleName=Van, day=4}",
                "service_buy_jerry_can {Address=2 Dock Rd}",
                "player_job {jobType=deliveryDriver, state=completed, jobScore=12}"), Events());
            Assert.True(AnalyticsService.Instance.IsCollectingData);
            // Exactly one log line announces that collection started, although sixteen events were
            // sent.
            Assert.Single(log.Split('\n'), l => l.Contains("data collection started"));
        }

        [Fact]
        public void BuildingEntryTrimsTheVehicleNameOrSendsNone()
        {
            Start(1);
            // A padded name is trimmed, and a blank or null name becomes the literal None rather
            // than an empty or missing parameter.
            GameAnalytics.TrackEnterBuilding("a", "Shop", " Van ");
            GameAnalytics.TrackEnterBuilding("a", "Shop", "  ");
            GameAnalytics.TrackEnterBuilding("a", "Shop", null);
            Assert.Equal(new[] { "Van", "None", "None" },
                AnalyticsService.Instance.RecordedEvents.Select(e => e.Parameters["vehicleName"]));
        }

        [Fact]
        public void NothingIsTrackedWithoutConsentOrBeforeInitialization()
        {
            Start(0);
            // With consent 0 at start nothing is recorded, and writing 2 afterwards does not
            // enable tracking either.
            GameAnalytics.TrackOpenHelpSystem();
            PlayerPrefs.SetInt("allowTracking", 2);
            GameAnalytics.TrackOpenHelpSystem();
            Assert.Empty(AnalyticsService.Instance.RecordedEvents);
            Assert.False(AnalyticsService.Instance.IsCollectingData);

            // After a reset the service is uninitialized: even with consent 1 stored, tracking and
            // StartCollectingData are ignored and the flag stays false.
            Player.Reset();
            PlayerPrefs.SetInt("allowTracking", 1);
            GameAnalytics.TrackOpenHelpSystem();
            GameAnalyticsHelper.StartCollectingData();
            Assert.Empty(AnalyticsService.Instance.RecordedEvents);
            Assert.False(GameAnalyticsHelper.isCollectingData);
        }

        [Fact]
        public void DataDeletionReachesTheServiceOnlyWhenInitialized()
        {
            // Before Start the request is dropped; after Start it reaches the service once, even
            // with consent refused.
            GameAnalyticsHelper.RequestDataDeletion();
            Assert.Equal(0, AnalyticsService.Instance.DataDeletionRequests);
            Start(0);
            GameAnalyticsHelper.RequestDataDeletion();
            Assert.Equal(1, AnalyticsService.Instance.DataDeletionRequests);
        }

        [Fact]
        public void CrashCaptureIsOffUntilConsentIsApplied()
        {
            captureAfterRegistration = true;
            Start(1);
            Assert.False(captureAfterRegistration);
            // Starting with consent 1 turns capture on; ApplyCrashConsent re-reads the preference,
            // so writing 0 and calling it turns capture off again.
            Assert.True(CrashReportHandler.enableCaptureExceptions);
            PlayerPrefs.SetInt("allowTracking", 0);
            GameCrashReportHelper.ApplyCrashConsent();
            Assert.False(CrashReportHandler.enableCaptureExceptions);
        }
    }
}
