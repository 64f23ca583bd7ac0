/*
 * Sends an analytics event named "stage" plus the stage number, with the action as its only
 * parameter, and only when Info.network is "Facebook".
 */
using System.Collections.Generic;
using UnityEngine;
using NorriLix;
using static NorriLix.Social;

public class AnalyticManager
{
    public const string STARTED = "started";

	public static void LogEvent(string action, int stage)
	{
        if (Info.network == "Facebook")
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("action", action);
            Analytic.LogEvent("stage" + stage, parameters);
        }
	}
}
