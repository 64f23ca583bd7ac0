// Stand-in for the Firebase Analytics SDK (Firebase.Analytics): logged events are recorded for the
// host and logged as one line each. Only what the game's scripts call, plus a host side.
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        static readonly object gate = new object();
        static readonly List<LoggedEvent> events = new List<LoggedEvent>();

        public static void LogEvent(string name) => Record(new LoggedEvent(name, new Parameter[0]));

        public static void LogEvent(string name, params Parameter[] parameters) => Record(new LoggedEvent(name, parameters));

        static void Record(LoggedEvent loggedEvent)
        {
            lock (gate) events.Add(loggedEvent);
            UnityEngine.Debug.Log($"Firebase Analytics: {loggedEvent.Name}" + string.Concat(loggedEvent.Parameters.Select(p => $" {p.Name}={p.Value}")));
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

    public sealed class Parameter
    {
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        internal string Name { get; }
        internal string Value { get; }
    }

    // host side: one recorded event with its parameters.
    public sealed record LoggedEvent(string Name, Parameter[] Parameters);
}
