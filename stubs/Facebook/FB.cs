// Stand-in of the Facebook SDK (not the SDK's code): a signed-in stand-in user, no network. Its
// results implement the interfaces that the game keeps in src/Facebook/Unity.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>The stand-in user that logging in signs in as.</summary>
        public static string UserId = "100000000000001";
        public static string UserEmail = "fb.player@example.com";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Signs in at once with a new token and ignores the permissions, whereas the real SDK
        /// opens a login dialog that the player may cancel.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            AccessToken.CurrentAccessToken = new AccessToken { TokenString = "fb-" + UserId + "-" + System.Guid.NewGuid().ToString("N") };
            callback?.Invoke(new Result { AccessToken = AccessToken.CurrentAccessToken });
        }

        /// <summary>Answers "/me" with the stand-in user's id and e-mail.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            // No Graph API request is sent here: only "/me" gets data, and any other query gives
            // an error.
            var result = new Result();
            if (!IsLoggedIn) result.Error = "Not logged in";
            else if (query.StartsWith("/me")) result.RawResult = "{\"email\":\"" + UserEmail + "\",\"id\":\"" + UserId + "\"}";
            else result.Error = "Unsupported query " + query;
            callback?.Invoke(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; set; }
        public string TokenString { get; set; }
    }

    public class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
        public string RawResult { get; set; }
        public bool Cancelled => false;
        public AccessToken AccessToken { get; set; }
        public IList<object> ResultList { get; } = new List<object>();
        public Texture2D Texture => null;
    }
}
