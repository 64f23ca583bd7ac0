/*
 * Forwards analytics events to the Facebook SDK, drops them while the SDK is not initialized, and
 * sends any string dimensions as event parameters.
 */
using Facebook.Unity;
using System.Linq;
using System.Collections.Generic;

namespace NorriLix
{
	public class FacebookAnalytic : IAnalytic
	{
		public void LogEvent (string name, Dictionary<string,string> dimensions)
		{	
			if ( FB.IsInitialized ) 
			{
				if ( dimensions != null ) 
				{
					Dictionary<string,object> data = new Dictionary<string, object>();
					dimensions.ToList().ForEach(i => data.Add(i.Key, i.Value));
					FB.LogAppEvent(name, null, data);
					return;
				}
				
				FB.LogAppEvent(name);
			}
		}
	}
}
