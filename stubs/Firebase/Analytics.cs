// Stand-in for the Firebase Analytics SDK (Firebase.Analytics): logged events are recorded for the
// host and logged as one line each. Only what the game's scripts call, plus a host side.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        static readonly object gate = new object();
        static readonly List<LoggedEvent> events = new List<LoggedEvent>();

        public static void LogEvent(string name) => Record(new LoggedEvent(name, null, null));

        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            Record(new LoggedEvent(name, parameterName, parameterValue));

        static void Record(LoggedEvent loggedEvent)
        {
            lock (gate) events.Add(loggedEvent);
            UnityEngine.Debug.Log($"Firebase Analytics: {loggedEvent.Name}" + (loggedEvent.ParameterName == null ? "" : $" {loggedEvent.ParameterName}={loggedEvent.ParameterValue}"));
        }

        // host side: every event so far, oldest first.
        public static IReadOnlyList<LoggedEvent> LoggedEvents
        {
            get { lock (gate) return events.ToArray(); }
        }

        // host side
        public static void Reset()
        {
            lock (gate) events.Clear();
        }
    }

    // host side: one recorded event (ParameterName and ParameterValue are null for an event without one).
    public sealed record LoggedEvent(string Name, string ParameterName, string ParameterValue);
}
