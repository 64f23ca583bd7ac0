// Stand-in for Unity Analytics: custom events are recorded (nothing creates UnityAnalytic).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> data)> events = new List<(string, IDictionary<string, object>)>();
        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // Only kept in the events list, never sent as Unity does; always Ok.
            events.Add((customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}
