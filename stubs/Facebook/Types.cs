// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the result types, callback delegate,
// HTTP method and access token that the game's scripts use.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
    }

    public interface IResult
    {
        /// <summary>Null or empty when the call succeeded.</summary>
        string Error { get; }

        /// <summary>The response as JSON text; never null.</summary>
        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public interface IShareResult : IResult { }

    public interface IAppRequestResult : IResult { }

    internal sealed class FacebookResult : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
    {
        internal FacebookResult(string rawResult, string error = null, bool cancelled = false)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
        }

        public string Error { get; }
        public string RawResult { get; }
        public bool Cancelled { get; }

        internal static FacebookResult Success(object response) => new FacebookResult(FB.ToJson(response));

        internal static FacebookResult Failure(string message) =>
            new FacebookResult(FB.ToJson(new Dictionary<string, object> { ["error"] = new Dictionary<string, object> { ["message"] = message } }), message);
    }

    public sealed class AccessToken
    {
        internal AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }

        static AccessToken current;

        /// <summary>The logged-in user's token, or null when nobody is logged in; kept on the device.</summary>
        public static AccessToken CurrentAccessToken
        {
            get { FB.Load(); return current; }
            internal set => current = value;
        }

        public string UserId { get; }
        public string TokenString { get; }
    }
}
