/*
 * Reads the build number from the UnityCloudBuildManifest.json text asset in Resources, or returns
 * "0" when that asset does not load.
 */
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class CloudBuildHelper
{
    public static string GetBuildNumber()
    {
        TextAsset cloudBuildManifesJson = (TextAsset)Resources.Load("UnityCloudBuildManifest.json");

        if (cloudBuildManifesJson != null)
        {
            JObject cloudBuildManifest = JsonConvert.DeserializeObject<JObject>(cloudBuildManifesJson.text);
			return cloudBuildManifest["buildNumber"].ToString();
        }

        return "0";
    }
}
