/*
 * Shares a score to the Facebook feed and turns the callback-based FeedShare into an awaitable
 * bool. PostScore first calls CreateAwaitingTask, which clears the static success flag and polls
 * it once per second. Post then builds the post from the config entry with id "score", filling
 * empty fields from the "default" entry. When Facebook calls back, HandleShareResult sets the
 * flag. Because there is one static flag, overlapping PostScore calls share a single result.
 */
using System.Linq;
using System.Threading.Tasks;
using Facebook.Unity;
using NorriLix;
using UnityEngine;

public class SocialFacebookExtension
{
    /// <summary>
    /// null means pending; any non-null value ends the wait in CreateAwaitingTask.
    /// </summary>
    private static bool? success = false;

    public static Task<bool> PostScore(string stage, int score)
    {
        // CreateAwaitingTask runs synchronously up to its first await, so success is already null
        // before Post can set it to false.
        var task = CreateAwaitingTask();
        Post("score", stage, score,
        (IShareResult result) =>
        {
            HandleShareResult(result);
        });
        return task;
    }

    private static void Post(string id, string stage, int score, FacebookDelegate<IShareResult> callback)
    {
        var shareObj = GetShareObject(id);
        var defObj = GetShareObject("default");
        if (shareObj == null)
        {
            // Without a "score" entry, the task completes on its next poll with false.
            success = false;
            return;
        }
        var desc = string.IsNullOrEmpty(shareObj.description) ? defObj.description : shareObj.description;
        var link = string.IsNullOrEmpty(shareObj.link) ? defObj.link : shareObj.link;
        var name = string.IsNullOrEmpty(shareObj.name) ? defObj.name : shareObj.name;
        var picture = string.IsNullOrEmpty(shareObj.picture) ? defObj.picture : shareObj.picture;
        var caption = string.IsNullOrEmpty(shareObj.caption) ? defObj.caption : shareObj.caption;
        // The description may contain the placeholders [score] and [stage].
        desc = desc.Replace("[score]", $"{score}").Replace("[stage]", stage);
        FB.FeedShare(
            string.Empty,
            new System.Uri(link),
            name,
            caption,
            desc,
            new System.Uri(picture),
            string.Empty,
            callback
        );
    }

    private static async Task<bool> CreateAwaitingTask()
    {
        success = null;
        while (!success.HasValue)
        {
            await Task.Delay(1000);
        }
        return success.Value;
    }

    private static void HandleShareResult(IShareResult result)
    {
        // A cancel flag, any error text, or "cancelled" in the raw result counts as failure.
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.RawResult.Contains("cancelled"))
        {
            success = false;
        }
        else
        {
            success = true;
        }
    }

    private static SocialObject GetShareObject(string id)
    {
        return Local.GetConfig<SocialConfig>().objects.SingleOrDefault(o => o.id == id);
    }
}
