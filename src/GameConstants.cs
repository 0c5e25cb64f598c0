/*
 * Holds the endpoint paths that APIHandler appends to its base URL, PlayerPrefs key names, UI
 * colours and a jagged table of odds strings. GlobalStatics is the mutable state shared between
 * APIHandler, which writes the server data, and the screens that read it. Unity coroutines and
 * MonoBehaviour callbacks run on the main thread, so these fields are read and written there
 * without locks.
 */
using SimpleJSON;
using UnityEngine;

public static class GameConstants
{
    #region KENO_BOARD_SUBMIT_API
    /// <summary>
    /// Ends with "access_token=", so SendUserSelection appends the raw token straight after this
    /// path.
    /// </summary>
    public static readonly string kenoBoardSubmitAPI = "/v1/keno/boards.json?access_token=";
    #endregion
    #region KENO_GAME_ODDS_API
    public readonly static string kenoGameOddAPI = "/v1/keno/odds.json";
    #endregion
    #region KENO_HOT_COLD_API
    public readonly static string kenoHotColdAPI = "/v1/keno/resources.json";
    #endregion
    #region KENO_WATCHED_AD_API
    public readonly static string kenoWatchedAdsAPI = "/v1/keno/ads.json";
    #endregion
    #region ANNOUNCEMENT
    /// <summary>
    /// PlayerPrefs key strings. Renaming one strands any value already saved under the old key on
    /// existing installs.
    /// </summary>
    public readonly static string kIsFirstLaunchPref = "ISFIRSTLAUNCHPREF";
    public readonly static string kWaterfallInterPref = "KWATERFALLINTERPREF";
    public readonly static string kWaterfallRefillPref = "KWATERFALLREFILLPREF";
    public readonly static string kWaterfallRefillClosePref = "KWATERFALLREFILLCLOSEPREF";
    public readonly static string kAnnouncementGM_ShownPref = "KANNOUNCEMENTGMSHOWNPREF";
    #endregion

    public readonly static string fanPlacementInterstitialID = "YOUR_FAN_PLACEMENT_ID";

    // COLORS
    public readonly static Color pointsGreenColor = new Color(107f/255f,207f/255f,114f/255f,1);
    /// <summary>
    /// Each channel is divided by 255 to map 0–255 values into Unity's 0–1 range, and alpha 1 is
    /// fully opaque; the colour above is built the same way.
    /// </summary>
    public readonly static Color ticketsBlueColor = new Color(100f/255f,198f/255f,238f/255f,1);

    //game odds:
    public readonly static string[][] gameOddsOfHit = {
        new string[]{ "4" },    new string[]{ "2.63","16.63" }, new string[]{ "2.32","7.20","72.07" }, new string[]{ "2.31","4.70","23.12","326.43" },
        new string[]{ "2.46","3.70","11.91","82.70","1,550.57" }, new string[]{ "2.75","3.24","7.70","35.04","323.03","7,752.84" }, new string[]{ "3.17","3.06","5.71","19.16","115.76","7,365.98","40,979.31" },
        new string[]{ "3.75","3.05","4.65","12.27","54.64","422.53","6,232.27","230,114.60" }, new string[]{ "4.53","3.16","4.06","8.76","30.67","174.74","1,690.11","30,681.95","1,380,687.65" },
        new string[]{ "5.57","3.39","3.74","6.79","19.54","87.11","620.68","7,384.47","163,381.37","8,911,711.18" }};
}

/// <summary>
/// Process-wide state with no owner object. APIHandler fills most fields, and RecentWinnersScreen
/// and RankUpgradeTransition read them.
/// </summary>
public static class GlobalStatics
{
    /// <summary>
    /// Replaced together by GetGameResources, with lengths taken from the response.
    /// </summary>
    public static int[] hotNumbers;
    public static int[] coldNumbers;

    /// <summary>
    /// Raw JSON text of the odds, set to null after a non-success reply.
    /// </summary>
    public static string gameOddsArrayString;

    public static JSONArray recentWinnersArray;
    /// <summary>
    /// The winners' names joined with ", ", rebuilt whenever recentWinnersArray is refreshed.
    /// </summary>
    public static string recentwinnersscrollablestring;

    public static JSONNode announcementJson;
    public static Sprite announcementImage;

    public static bool isLoggedIn = false;

    public static int userPoints = 0;
    public static int userTickets = 0;
    /// <summary>
    /// 0 until DownloadAnnouncementImage finishes, then 1 for success or 2 for failure.
    /// </summary>
    public static int readyToShowAnnouncement = 0;
    
    // *************************** UPGRADE BONUS CLAIM ***************************
    public static int currentBonusRank = 0;
    public static int[] pointsNeedForRank = new int[] { 5,6,7,8};
    public static float progressForCurrentRank = 0f;
    public static float bonusCountdownTimer = 0;
    public static int bonusRankResetTime = 180;
}
