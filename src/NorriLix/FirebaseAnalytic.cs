using System.Collections.Generic;
using System.Linq;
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
                // All dimensions go as the parameters of one event.
                FirebaseAnalytics.LogEvent(name, dimensions.Select(d => new Parameter(d.Key, d.Value)).ToArray());

                return;
            }

            // With null dimensions, the event is sent without parameters.
            FirebaseAnalytics.LogEvent(name);
        }
    }
}
