/*
 * Wraps static calls into one Android Java class. Each method forwards its arguments unchanged to
 * the Java static method named in its string and returns whatever that method returns.
 * InitNativePlugin must run first: it creates the class handle in androidClass, which every other
 * method uses, so calling any of them earlier throws a NullReferenceException. Parameters named
 * gameObject are plain strings, not Unity objects. Java method names are matched by string, so
 * renaming one on either side breaks the call only at run time.
 */
using UnityEngine;

/// <summary>
/// All the methods exposed to UnityPlayerActivity is define inside this class
/// </summary>
public class NativePlugin
{
    static AndroidJavaClass androidClass;

    public static void InitNativePlugin()
    {
        // Attaches the calling thread to the Java VM before the class handle is created.
        AndroidJNI.AttachCurrentThread();

        androidClass = new AndroidJavaClass("com.renvirex.zenvoto.aphone.UnityPlayerActivity");
    }


    public static bool IsLogged()
    {
        // CallStatic<bool> expects the Java method to return a boolean, and a mismatched return
        // type fails only at run time.
        return androidClass.CallStatic<bool>("IsLogged");
    }

    public static void SigninWithFBAccessToken(string gameObject, string accessToken, string userID, string userEmail)
    {
        androidClass.CallStatic("SigninWithFBAccessToken", gameObject, accessToken, userID, userEmail);
    }

    public static void SigninWithEmailPass(string gameObject, string islogin, string email, string password)
    {
        androidClass.CallStatic("SigninWithEmailPass", gameObject, islogin, email, password);
    }
    
    public static void ForgotPasswordNative()
    {
        // Sends the fixed string "NA" as the only argument, so the Java method takes one string
        // parameter even though this wrapper has none.
        androidClass.CallStatic("ForgotPasswordNative", "NA");
    }

    public static void SetGameObjectNative(string name)
    {
        // This wrapper's name differs from the Java method it calls, SetLoginHandler.
        androidClass.CallStatic("SetLoginHandler", name);
    }

    public static string getUserAccessToken()
    {
        return androidClass.CallStatic<string>("getUserAccessToken");
    }

    public static string GetUserAgent()
    {
        return androidClass.CallStatic<string>("GetUserAgent");
    }
    
    public static string GetHeaders()
    {
        return androidClass.CallStatic<string>("GetHeaders");
    }

    public static string getAPIHMACKey()
    {
        // Returns the key that Utils uses both to sign requests and to decrypt responses.
        return androidClass.CallStatic<string>("getAPIHMACKey");
    }

    public static void sendEvent(string str) {
        androidClass.CallStatic("sendEvent", str);
    }
    
    public static string GetUserID()
    {
        return androidClass.CallStatic<string>("GetUserID");
    }

    public static string getBaseAPI()
    {
        return androidClass.CallStatic<string>("getBaseAPI");
    }

    public static string GetBundleID()
    {
        return androidClass.CallStatic<string>("GetBundleID");
    }

    public static void SyncUserInfoFromServer(string gameObject)
    {
        androidClass.CallStatic("SyncUserInfoFromServer", gameObject);
    }

    public static void CheckForAdBlock(string networkToCheck) {
        androidClass.CallStatic("CheckForAdBlock", networkToCheck);
    }

    public static void CallPerkalyticsInventory(string placement)
    {
        androidClass.CallStatic("CallPerkalyticsInventory", placement);
    }

    public static void CallPerkalyticsEvent(string network, string placement)
    {
        androidClass.CallStatic("CallPerkalyticsEvent", network, placement);
    }

    public static void PlayCBAds(string gameObject)
    {
        androidClass.CallStatic("PlayCBAds", gameObject);
    }
    public static void PlayNativeIntersAds(string gameObject, string adnetwork, string plc)
    {
        androidClass.CallStatic("PlayNativeIntersAds", gameObject, adnetwork, plc);
    }

    public static void OpenMenuNative(string gameObject)
    {
        androidClass.CallStatic("OpenMenuNative", gameObject);
    }

    public static void LogEventsNative(string eventName)
    {
        androidClass.CallStatic("LogEventsNative", eventName);
    }

    public static void GameLogEventsNative(string eventName, string gameResult, string spotsPLayed, string winningSpots, string betAmount)
    {
        androidClass.CallStatic("GameLogEventsNative", eventName, gameResult, spotsPLayed, winningSpots, betAmount);
    }

    public static void OpenAlertBox(string msg, string isToast)
    {
        androidClass.CallStatic("OpenAlertBox", msg, isToast);
    }

    public static bool CheckInternetConnectivity()
    {
        return androidClass.CallStatic<bool>("CheckInternetConnectivity");
    }

    public static void InitSDKsNative()
    {
        // The Java method called here is named InitSDKsAndStuff, not InitSDKsNative, and it
        // receives the fixed string "NA" as its only argument.
        androidClass.CallStatic("InitSDKsAndStuff", "NA");
    }

    public static void RefreshTokenCheck(string gameObject)
    {
        androidClass.CallStatic("RefreshTokenCheck", gameObject);
    }

    public static void OpenRewardPageNative()
    {
        // Like ForgotPasswordNative, this passes the fixed string "NA" as its single argument.
        androidClass.CallStatic("OpenRewardPageNative", "NA");
    }

    public static void OpenIngameWebviewNative(string title, string URL)
    {
        androidClass.CallStatic("OpenIngameWebviewNative", title, URL);
    }

}
