/*
 * Forwards named events, with optional string dimensions, to Unity Analytics.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace NorriLix
{
    public class UnityAnalytic : IAnalytic
    {
        public void LogEvent(string name, Dictionary<string, string> dimensions)
        {
            if (dimensions != null)
            {
                // CustomEvent takes object values, so each string pair is copied across.
                Dictionary<string, object> conv = new Dictionary<string, object>();

                foreach (var dim in dimensions)
                {
                    conv.Add(dim.Key, dim.Value);
                }

                Analytics.CustomEvent(name, conv);
            }
            else
            {
                Analytics.CustomEvent(name);
            }
        }
    }
}
