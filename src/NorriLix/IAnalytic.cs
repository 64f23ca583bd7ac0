/*
 * Analytics contract logging a named event with string key-value dimensions.
 */
using System.Collections.Generic;

namespace NorriLix
{
	public interface IAnalytic
	{
		void LogEvent(string name, Dictionary<string, string> dimensions);
	}
}
