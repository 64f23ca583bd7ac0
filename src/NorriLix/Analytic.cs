using System.Collections.Generic;

namespace NorriLix
{
    /// <summary>
    /// Hands events on to the analytics service given to Init. Before Init, events are dropped.
    /// </summary>
    public static class Analytic
    {
        static IAnalytic agent;

        public static void Init(IAnalytic analyticAgent)
        {
            agent = analyticAgent;
        }

        public static void LogEvent(string name, Dictionary<string, string> dimensions = null)
        {
            agent?.LogEvent(name, dimensions);
        }
    }
}
