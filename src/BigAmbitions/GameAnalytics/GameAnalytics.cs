/*
 * Records gameplay and UI events through Unity Analytics. Each public Track method either builds a
 * named CustomEvent with its parameters or passes a bare event name, then hands it to one of two
 * private TrackEvent overloads. Both overloads call TryPrepareAnalytics first. It drops the event
 * unless the player has consented and Unity Services are initialized. On the first event that
 * passes, it also starts data collection, so callers never start collection themselves.
 */
using System;
using Unity.Services.Analytics;

namespace BigAmbitions.GameAnalytics
{
    public static class GameAnalytics
    {
        /// <summary>
        /// Sent instead of a vehicle name that is null, empty or only whitespace, so the parameter
        /// is never blank.
        /// </summary>
        private const string NoneValue = "None";
        // Event
        private const string AddressKey = "Address";
        private const string BuildingTypeKey = "buildingType";
        private const string VehicleNameKey = "vehicleName";
        private const string ObjectiveIdKey = "objectiveId";
        private const string DayKey = "day";
        private const string TimeKey = "time";
        private const string ActionKey = "action";
        // Jobs
        private const string JobTypeKey = "jobType";
        private const string JobStateKey = "state";
        private const string JobScoreKey = "jobScore";
        
        // Has_Aged
        private const string AgeKey = "age";
        
        private const string CityEnterBuildingEvent = "city_enter_building";
        private const string CityEnterVehicleEvent = "city_enter_vehicle";
        private const string ObjectiveStartEvent = "objective_start";
        private const string ObjectiveCompleteEvent = "objective_complete";
        private const string UiOpenHelpSystemEvent = "ui_open_help_system";
        private const string UiOpenBrowseInventoryEvent = "ui_open_browse_inventory";
        private const string UiOpenBizmanInsightYesterdayGraphFilterEvent = "ui_open_bizman_insight_yesterday_graph_filter";
        private const string UiOpenNotificationPanelEvent = "ui_open_notification_panel";
        private const string AltUsageEvent = "alt_usage";
        private const string ServiceChangeHaircutEvent = "service_change_haircut";
        private const string ServicePlasticSurgeryEvent = "service_plastic_surgery";
        private const string ServicePurchaseVehicleEvent = "service_purchase_vehicle";
        private const string ServiceBuyJerryCanEvent = "service_buy_jerry_can";
        /// <summary>
        /// TrackJob is private and this is the only job type passed to it, so delivery jobs are the
        /// only player_job events reported here.
        /// </summary>
        private const string DeliveryDriverJobType = "deliveryDriver";
        private const string PlayerJobEvent = "player_job";
        private const string HasAgedEvent = "has_aged";
        
        // UsedDifficultyPreset
        private const string UiUsedDifficultyPresetEvent = "ui_used_difficulty_preset_system";
        
        public static void TrackAgeChange(int age) =>
            TrackEvent(new CustomEvent(HasAgedEvent)
            {
                [AgeKey] = age
            });
        
        /// <summary>
        /// Only this method normalizes the vehicle name: " Van " is sent as "Van", and null or "  "
        /// is sent as "None". TrackEnterVehicle and TrackPurchaseVehicle send the name as given.
        /// </summary>
        public static void TrackEnterBuilding(string analyticsAddress, string buildingType, string vehicleName) =>
            TrackEvent(new CustomEvent(CityEnterBuildingEvent)
            {
                [AddressKey] = analyticsAddress,
                [BuildingTypeKey] = buildingType,
                [VehicleNameKey] = string.IsNullOrWhiteSpace(vehicleName) ? NoneValue : vehicleName.Trim()
            });

        public static void TrackEnterVehicle(string vehicleName) =>
            TrackEvent(new CustomEvent(CityEnterVehicleEvent)
            {
                [VehicleNameKey] = vehicleName
            });

        public static void TrackStartObjective(string objectiveId, int dayNumber, string formattedTime) =>
            TrackEvent(new CustomEvent(ObjectiveStartEvent)
            {
                [ObjectiveIdKey] = objectiveId,
                [DayKey] = dayNumber,
                [TimeKey] = formattedTime
            });

        public static void TrackCompleteObjective(string objectiveId, int dayNumber, string formattedTime) =>
            TrackEvent(new CustomEvent(ObjectiveCompleteEvent)
            {
                [ObjectiveIdKey] = objectiveId,
                [DayKey] = dayNumber,
                [TimeKey] = formattedTime
            });

        /// <summary>
        /// Events with no parameters use the string overload of TrackEvent, so only the event name
        /// is recorded.
        /// </summary>
        public static void TrackOpenHelpSystem() => TrackEvent(UiOpenHelpSystemEvent);
        public static void TrackOpenBrowseInventory(string analyticsAddress) =>
            TrackEvent(new CustomEvent(UiOpenBrowseInventoryEvent)
            {
                [AddressKey] = analyticsAddress
            });

        public static void TrackOpenBizmanInsightYesterdayGraphFilter() => TrackEvent(UiOpenBizmanInsightYesterdayGraphFilterEvent);
        public static void TrackOpenNotificationPanel() => TrackEvent(UiOpenNotificationPanelEvent);

        public static void TrackAltUsage(string action) =>
            TrackEvent(new CustomEvent(AltUsageEvent)
            {
                [ActionKey] = action
            });

        public static void TrackUsedDifficultyPreset() => TrackEvent(UiUsedDifficultyPresetEvent);

        public static void TrackChangeHaircut() => TrackEvent(ServiceChangeHaircutEvent);
        public static void TrackPlasticSurgery() => TrackEvent(ServicePlasticSurgeryEvent);
        public static void TrackPurchaseVehicle(string vehicleName, int dayNumber) =>
            TrackEvent(new CustomEvent(ServicePurchaseVehicleEvent)
            {
                [VehicleNameKey] = vehicleName,
                [DayKey] = dayNumber
            });

        public static void TrackBuyJerryCan(string analyticsAddress) =>
            TrackEvent(new CustomEvent(ServiceBuyJerryCanEvent)
            {
                [AddressKey] = analyticsAddress
            });
        /// <summary>
        /// The delivery count becomes the jobScore parameter. For example, state "completed" with 5
        /// deliveries records player_job with jobType deliveryDriver, state "completed" and
        /// jobScore 5.
        /// </summary>
        public static void TrackDeliveryJob(string state, int deliveriesCount) => TrackJob(DeliveryDriverJobType, state, deliveriesCount);

        private static void TrackJob(string jobType, string state, int score) =>
            TrackEvent(new CustomEvent(PlayerJobEvent)
            {
                [JobTypeKey] = jobType,
                [JobStateKey] = state,
                [JobScoreKey] = score
            });

        /// <summary>
        /// When TryPrepareAnalytics refuses, the event is dropped and is not queued for later.
        /// </summary>
        private static void TrackEvent(string eventName)
        {
            if (!TryPrepareAnalytics())
            {
                return;
            }

            AnalyticsService.Instance.RecordEvent(eventName);
        }

        /// <summary>
        /// Same gate as the string overload, applied to events that carry parameters.
        /// </summary>
        private static void TrackEvent(Event customEvent)
        {
            if (!TryPrepareAnalytics())
            {
                return;
            }

            AnalyticsService.Instance.RecordEvent(customEvent);
        }

        /// <summary>
        /// Returns false, leaving collection untouched, when consent or initialization is missing.
        /// Otherwise it starts collection only while isCollectingData is still false.
        /// StartCollectingData checks the same two conditions that ShouldCollectData just
        /// confirmed, so it sets the flag and later events skip the start.
        /// </summary>
        private static bool TryPrepareAnalytics()
        {
            if (!GameAnalyticsHelper.ShouldCollectData)
            {
                return false;
            }

            if (!GameAnalyticsHelper.isCollectingData)
            {
                GameAnalyticsHelper.StartCollectingData();
            }

            return true;
        }
    }
}
