// Stand-in of the app's Java side (not its code), reached by NativePlugin through
// AndroidJavaClass: one static method for each name that NativePlugin calls. Sign-in and the
// balance go to the server (stand-in) at KENO_BASE_API; answers reach the game through
// UnitySendMessage. The device's own screens and the analytics print one line each.
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace com.renvirex.zenvoto.aphone
{
    public static class UnityPlayerActivity
    {
        public const string DefaultKey = "loopback-stand-in-key-0123456789abcdef";

        /// <summary>What CheckInternetConnectivity reports; the host or a test sets it.</summary>
        public static bool Online = true;

        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        static string accessToken, userId, loginHandler;

        static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        static void Print(string line) => Console.WriteLine("[java] " + line);

        #region Settings and device
        public static string getBaseAPI() => Setting("KENO_BASE_API", "http://127.0.0.1:5080");
        public static string getAPIHMACKey() => Setting("KENO_API_KEY", DefaultKey);
        public static string GetBundleID() => "com.renvirex.zenvoto.aphone";
        public static string GetUserAgent() => "Keno/1.0 (Linux; Android stand-in)";
        public static string GetHeaders() => "model=" + SystemInfo.deviceModel + ";os=Android";
        public static bool CheckInternetConnectivity() => Online;
        public static void InitSDKsAndStuff(string unused) => Print("SDKs initialised");
        #endregion

        #region Account
        public static bool IsLogged() => accessToken != null;
        public static string getUserAccessToken() => accessToken ?? string.Empty;
        public static string GetUserID() => userId ?? string.Empty;

        public static void SigninWithEmailPass(string gameObject, string islogin, string email, string password) =>
            SignIn(gameObject, "/v1/users/signin", new { email, password, register = islogin != "true" });

        public static void SigninWithFBAccessToken(string gameObject, string fbAccessToken, string fbUserID, string email) =>
            SignIn(gameObject, "/v1/users/facebook", new { fb_token = fbAccessToken, fb_id = fbUserID, email });

        static void SignIn(string gameObject, string path, object body)
        {
            var (status, reply) = Request(HttpMethod.Post, path, JsonSerializer.Serialize(body));
            if (status == 200 && reply.GetProperty("status").GetString() == "success")
            {
                accessToken = reply.GetProperty("data").GetProperty("access_token").GetString();
                userId = reply.GetProperty("data").GetProperty("user_id").GetString();
                Engine.UnitySendMessage(gameObject, "LoginSuccessful", "success");
            }
            else
            {
                var why = status == 200 ? reply.GetProperty("message").GetString() : "no answer";
                Print("sign-in failed: " + why);
                Engine.UnitySendMessage(gameObject, "LoginSuccessful", "fail: " + why);
            }
        }

        /// <summary>The receiver of what this side reports unasked; told the balance at once while signed in.</summary>
        public static void SetLoginHandler(string gameObject)
        {
            loginHandler = gameObject;
            if (IsLogged()) SyncUserInfoFromServer(gameObject);
        }

        public static void SyncUserInfoFromServer(string gameObject)
        {
            if (!IsLogged() || !Online) return;
            var (status, reply) = Request(HttpMethod.Get, "/v1/users/me?access_token=" + Uri.EscapeDataString(accessToken), null);
            if (status == 401)
            {
                accessToken = userId = null;
                Engine.UnitySendMessage(loginHandler ?? gameObject, "NeedLoginWindowUnity", "expired");
            }
            else if (status == 200)
            {
                var data = reply.GetProperty("data");
                Engine.UnitySendMessage(gameObject, "UpdateUserData", data.GetProperty("points").GetInt32() + "@" + data.GetProperty("tickets").GetInt32());
            }
        }

        public static void RefreshTokenCheck(string gameObject) => SyncUserInfoFromServer(gameObject);

        public static void ForgotPasswordNative(string unused) => Print("forgot password dialog shown");

        static (int, JsonElement) Request(HttpMethod method, string path, string json)
        {
            try
            {
                var message = new HttpRequestMessage(method, getBaseAPI() + path);
                if (json != null) message.Content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = http.Send(message);
                var text = response.Content.ReadAsStringAsync().Result;
                return ((int)response.StatusCode, text.Length > 0 ? JsonDocument.Parse(text).RootElement : default);
            }
            catch (Exception e)
            {
                Print("request failed: " + e.Message);
                return (0, default);
            }
        }
        #endregion

        #region Ads
        public static void PlayNativeIntersAds(string gameObject, string adnetwork, string placement)
        {
            if (!Online)
            {
                Engine.UnitySendMessage(gameObject, "AdFailed", adnetwork);
                return;
            }
            Print("ad shown: " + adnetwork + " " + placement);
            // Once the ad is dismissed the game's panel offers its close button.
            Engine.UnitySendMessage(gameObject, "EnableCloseButton", "adshown");
        }

        public static void PlayCBAds(string gameObject) => PlayNativeIntersAds(gameObject, "chartboost", "Interstitial");
        public static void CheckForAdBlock(string network) => Print("ad block check: " + network);
        #endregion

        #region Screens
        public static void OpenAlertBox(string msg, string isToast) => Print((isToast == "true" ? "toast: " : "alert: ") + msg);
        public static void OpenIngameWebviewNative(string title, string url) => Print("web view: " + title + " " + url);
        public static void OpenRewardPageNative(string unused) => Print("reward page shown");
        public static void OpenMenuNative(string gameObject) => Print("native menu opened for " + gameObject);
        #endregion

        #region Analytics
        public static void sendEvent(string eventName) => Print("event: " + eventName);
        public static void LogEventsNative(string eventName) => Print("event: " + eventName);
        public static void GameLogEventsNative(string eventName, string gameResult, string spotsPlayed, string winningSpots, string betAmount) =>
            Print("event: " + eventName + " | " + gameResult + " | spots " + spotsPlayed + " | hits " + winningSpots + " | bet " + betAmount);
        public static void CallPerkalyticsInventory(string placement) => Print("event: inventory " + placement);
        public static void CallPerkalyticsEvent(string network, string placement) => Print("event: " + network + " " + placement);
        #endregion
    }
}
