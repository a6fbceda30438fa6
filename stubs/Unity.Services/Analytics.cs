// Stand-in for Unity Gaming Services Analytics (Unity.Services.Analytics): a local server that keeps the events and requests it receives.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Services.Analytics
{
    public abstract class Event
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        protected Event(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IReadOnlyDictionary<string, object> Parameters => parameters;

        protected void SetParameter(string key, object value)
        {
            parameters[key] = value;
        }

        public override string ToString()
        {
            return Name + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }

    public class CustomEvent : Event
    {
        public CustomEvent(string name) : base(name)
        {
        }

        public object this[string key]
        {
            get => Parameters.TryGetValue(key, out object value) ? value : null;
            set => SetParameter(key, value);
        }
    }

    public sealed class AnalyticsService
    {
        private readonly List<Event> events = new List<Event>();

        private AnalyticsService()
        {
        }

        public static AnalyticsService Instance { get; } = new AnalyticsService();

        public IReadOnlyList<Event> RecordedEvents => events;

        public bool IsCollectingData { get; private set; }

        public int DataDeletionRequests { get; private set; }

        public static void Reset()
        {
            Instance.events.Clear();
            Instance.IsCollectingData = false;
            Instance.DataDeletionRequests = 0;
        }

        public void StartDataCollection()
        {
            IsCollectingData = true;
            Debug.Log("Analytics: data collection started");
        }

        public void RecordEvent(string eventName)
        {
            RecordEvent(new CustomEvent(eventName));
        }

        // Events recorded before data collection starts are not collected.
        public void RecordEvent(Event analyticsEvent)
        {
            if (!IsCollectingData)
            {
                Debug.LogWarning("Analytics: event " + analyticsEvent.Name + " dropped, data collection not started");
                return;
            }

            // Events are only kept in this list and written to the log, whereas the real service
            // sends them to a server.
            events.Add(analyticsEvent);
            Debug.Log("Analytics: event " + analyticsEvent);
        }

        public void RequestDataDeletion()
        {
            // Here a deletion request only adds to this count: no data is deleted, and events
            // already in the list stay there.
            DataDeletionRequests++;
            Debug.Log("Analytics: data deletion requested");
        }
    }
}
