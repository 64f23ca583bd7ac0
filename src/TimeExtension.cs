using System;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

/// <summary>
/// class ตัวช่วยแปลงเวลา
/// </summary>
public class TimeExtension
{
    
    /// <summary>
    /// ใช้เรียก timestamp จาก server ของ firebase
    /// </summary>
    public static async Task<long> GetTimestamp()
    {
        // Polls once a second, so the result can come up to a second after the response arrives.
        // The response must be JSON holding a numeric "timestamp" field.
        using UnityWebRequest request = UnityWebRequest.Get("https://functions.example/timestamp");
        UnityWebRequestAsyncOperation getTimestamp = request.SendWebRequest();

        while (!getTimestamp.isDone)
        {
            await Task.Delay(1000);
        }

        JObject response = JsonConvert.DeserializeObject<JObject>(getTimestamp.webRequest.downloadHandler.text);
        // A failed request or a body that is not JSON throws here instead of returning a value.
        return (long)response["timestamp"];
    }

    /// <summary>
    /// แปลง timestamp (วินาที) เป็น datetime c#
    /// </summary>
    public static DateTime TimeStampToDateTime(double unixTimeStamp)
    {
        // Unix timestamp is seconds past epoch
        System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp);
        return dtDateTime;
    }

    /// <summary>
    /// แปลงค่า datetime ใน c# เป็น timestamp (วินาที)
    /// </summary>
    public static double DateTimeToTimestamp(DateTime dateTime)
    {
        // Unspecified and Local kinds are treated as local time and converted to UTC; the result
        // is in seconds.
        return (System.TimeZoneInfo.ConvertTimeToUtc(dateTime) - new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
    }
}
