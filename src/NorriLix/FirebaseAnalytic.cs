using System.Collections.Generic;
using Firebase.Analytics;

namespace NorriLix
{
    // Class that contains an Analytics method designed for firebase
    public class FirebaseAnalytic : IAnalytic
    {
        // This LogEvent method for loging event through firebaase. Name parameter for event and dimensions for data
        public void LogEvent (string name, Dictionary<string,string> dimensions)
        {
            if (dimensions != null)
            {
                // Each dimension is sent as its own event with a single parameter. Three
                // dimensions produce three events with the same name.
                foreach (var d in dimensions)
                {
                    FirebaseAnalytics.LogEvent(name, d.Key, d.Value);
                }

                return;
            }

            // With null dimensions, the event is sent without parameters.
            FirebaseAnalytics.LogEvent(name);
        }
    }
}
