/*
 * Sends the keno game's HTTP requests through Unity's WWW class and turns each reply into a
 * callback or into values in GlobalStatics. Every method except InitAPIParams is an IEnumerator
 * that a caller runs with StartCoroutine; it yields until the request finishes and then parses the
 * reply with SimpleJSON. InitAPIParams must run first, because every URL starts with baseAPI and
 * the waterfall URL also uses appBundleID. The two POST methods, board submit and watched ad,
 * build their JSON by hand and sign it in an Authorization header. For both, a 401 status line
 * loads LoadingScene instead of calling back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class APIHandler
{
    /// <summary>
    /// Result callback for SendUserSelection. On failure it receives drawID "ERROR", null for all
    /// three lists and 0 for both counts, so a handler must check the ID before it reads the lists.
    /// </summary>
    public delegate void OnDrawResult(string drawID, List<int> userNumbers, List<int> drawNumbers, List<int> matchedNumbers, int pointsWon, int ticketswon);

    /// <summary>
    /// Set once by InitAPIParams. baseAPI is the prefix of every request URL, and appBundleID names
    /// the waterfall resource.
    /// </summary>
    static string baseAPI;
    static string appBundleID;
    /// <summary>
    /// Shared by the two POST coroutines, and each one reassigns them on entry. Each reads them
    /// only before its first yield, so a second coroutine started while a request is in flight
    /// cannot alter a body already built.
    /// </summary>
    static string userAccessToken;
    static string formatedTimeStamp;
    /// <summary>
    /// Format string handed to Utils.GetTimeStamp. In .NET custom-format terms it gives an
    /// abbreviated day name, the day, an abbreviated month, the year, 24-hour time and a signed
    /// hours:minutes UTC offset.
    /// </summary>
    static readonly string timeStampStringFormat = "ddd, dd MMM yyyy HH:mm:ss zzz";

    public static void InitAPIParams()
    {
        baseAPI = NativePlugin.getBaseAPI();
        appBundleID = NativePlugin.GetBundleID();
    }
    #region KENO_BOARD_SUBMIT_API

    /// <summary>
    /// Submits the chosen numbers and a wager, then reports the draw through _onDrawResult.
    /// users_numbers must hold at least one entry, because the last element is written outside the
    /// loop and an empty list throws on index -1.
    /// </summary>
    public static IEnumerator SendUserSelection(OnDrawResult _onDrawResult, int _wager, List<int> users_numbers)
    {
        userAccessToken = NativePlugin.getUserAccessToken();
        formatedTimeStamp = Utils.GetTimeStamp(timeStampStringFormat, false);

        // The numbers go out as JSON strings. For example, a wager of 10 and numbers 3, 17, 42
        // give "wager":"10","users_numbers":["3","17","42"].
        var postData = new StringBuilder("{");
        postData.Append("\"access_token\":\"").Append(userAccessToken).Append("\",");
        postData.Append("\"wager\":\"").Append(_wager).Append("\",");
        postData.Append("\"users_numbers\":[");
        for (var i = 0; i < users_numbers.Count-1; i++)
        {
            postData.Append("\"").Append(users_numbers[i].ToString()).Append("\",");
        }
        postData.Append("\"").Append(users_numbers[users_numbers.Count - 1].ToString()).Append("\"],");
        postData.Append("\"timestamp\":\"").Append(formatedTimeStamp).Append("\"}");

        var body = Encoding.UTF8.GetBytes(postData.ToString());
        var header = new Dictionary<string, string>();
        header["Content-Type"] = "application/json";
        header["Device-Info"] = NativePlugin.GetHeaders();
        header["User-Agent"] = NativePlugin.GetUserAgent();
        // Set from the UTF-8 byte count rather than the character count, so multi-byte characters
        // in the token still give the right length.
        header["Content-Length"] = string.Empty + body.Length;
        // The signature is computed over the same string that became body. Any change to postData
        // after this point would make the two disagree.
        header["Authorization"] = "Keno " + Utils.GenerateEncodedHexUsingHMAC(postData.ToString());

        // The token travels twice: in the query string, because the path ends with access_token=,
        // and in the signed body.
        var httpPostRequest = new WWW(baseAPI + GameConstants.kenoBoardSubmitAPI + userAccessToken, body, header);
        yield return httpPostRequest;
        if (httpPostRequest.error == null)
        {
            var jsonResponse = JSON.Parse(httpPostRequest.text);
            // Contains is a case-sensitive substring test, so any status text that includes
            // "success" passes.
            string apiStatus = jsonResponse["status"].ToString();
            if (apiStatus.Contains("success"))
            {
                string drawID;
                List<int> drawNumbers = new List<int>();
                List<int> matchedNumbers = new List<int>();
                List<int> userNumbers = new List<int>();
                int pointsWon, ticketswon;
                try
                {
                    // The data field holds an encrypted string. It is decrypted and then parsed as
                    // a second JSON document, and a failure at either step falls into the catch.
                    string encryptedData = jsonResponse["data"];
                    encryptedData = Utils.DecryptResponse(encryptedData);
                    var jsonData = JSON.Parse(encryptedData);

                    drawID = jsonData["draw_id"];
                    if (drawID == null)
                        drawID = string.Empty;

                    var arrayData = jsonData["winning_numbers"].AsArray;
                    for (var i = 0; i < arrayData.Count; i++)
                    {
                        // int.Parse reads each entry's string form. A non-numeric entry throws
                        // FormatException, and the catch turns that into the "ERROR" callback.
                        drawNumbers.Add(int.Parse(arrayData[i]));
                    }

                    arrayData = jsonData["matched_numbers"].AsArray;
                    for (var i = 0; i < arrayData.Count; i++)
                    {
                        matchedNumbers.Add(int.Parse(arrayData[i]));
                    }

                    arrayData = jsonData["users_numbers"].AsArray;
                    for (var i = 0; i < arrayData.Count; i++)
                    {
                        userNumbers.Add(int.Parse(arrayData[i]));
                    }

                    pointsWon = jsonData["awarded_points"].AsInt;
                    ticketswon = jsonData["awarded_tickets"].AsInt;
                }
                catch (Exception)
                {
                    // A payload that fails to decrypt or parse is reported as a failure, so the
                    // caller is not left waiting.
                    _onDrawResult.Invoke("ERROR", null, null, null, 0, 0);
                    yield break;
                }

                // Called outside the try, so an exception thrown inside the handler is not caught
                // and reported as a bad payload.
                _onDrawResult.Invoke(drawID, userNumbers, drawNumbers, matchedNumbers, pointsWon, ticketswon);
            }
            else
            {
                _onDrawResult.Invoke("ERROR", null, null, null, 0, 0);
            }
        }
        else if (httpPostRequest.responseHeaders.ContainsKey("STATUS"))
        {
            // A 401 reloads LoadingScene and the callback is never invoked, so a caller waiting on
            // it gets no reply in this case.
            if (httpPostRequest.responseHeaders["STATUS"].Contains("401 Unauthorized"))
            {
                SceneManager.LoadScene("LoadingScene");
            }
            else
            {
                _onDrawResult.Invoke("ERROR", null, null, null, 0, 0);
            }
        }
        else
        {
            _onDrawResult.Invoke("ERROR", null, null, null, 0, 0);
        }
    }
    #endregion

    // *************************** <Game ODDS and RESOURCE APIS> ***************************
    public delegate void OddsDataAPIResponse(bool isDownloaded);
    /// <summary>
    /// Fetches the odds with a GET, since the body is null and no Authorization header is sent. A
    /// non-success status sets gameOddsArrayString to null, while a network error or a parse
    /// exception leaves its earlier value in place.
    /// </summary>
    public static IEnumerator GetKenoOddsData(OddsDataAPIResponse _oddsresponse)
    {
        var headers = new Dictionary<string, string>();
        headers["Device-Info"] = NativePlugin.GetHeaders();
        headers["User-Agent"] = NativePlugin.GetUserAgent();

        var httpGetRequest = new WWW(baseAPI + GameConstants.kenoGameOddAPI, null, headers);
        yield return httpGetRequest;
        if (httpGetRequest.error == null)
        {
            try
            {
                var jsonResponse = JSON.Parse(httpGetRequest.text);
                string apiStatus = jsonResponse["status"].ToString();
                if (apiStatus.Contains("success"))
                {
                    var jsonData = jsonResponse["data"]["odds"];
                    // Stored as JSON text, not as parsed data, so whatever reads it must parse it
                    // again.
                    GlobalStatics.gameOddsArrayString = jsonData.ToString();
                    _oddsresponse.Invoke(true);
                }
                else
                {
                    GlobalStatics.gameOddsArrayString = null;
                    _oddsresponse.Invoke(false);
                }
            }
            catch (Exception)
            {
                _oddsresponse.Invoke(false);
            }
        }
        else
        {
            _oddsresponse.Invoke(false);
        }
    }

    public delegate void GameResourcesAPIResponse(bool isDownloaded);
    /// <summary>
    /// Fetches the hot and cold numbers and the recent winners into GlobalStatics, then reports
    /// true only if the status matched and the whole parse ran without an exception.
    /// </summary>
    public static IEnumerator GetGameResources(GameResourcesAPIResponse _resourcesAPIResponse)
    {
        var headers = new Dictionary<string, string>();
        headers["Device-Info"] = NativePlugin.GetHeaders();
        headers["User-Agent"] = NativePlugin.GetUserAgent();

        var httpGetRequest = new WWW(baseAPI + GameConstants.kenoHotColdAPI, null, headers);
        yield return httpGetRequest;
        if (httpGetRequest.error == null)
        {
            try
            {
                var jsonResponse = JSON.Parse(httpGetRequest.text);
                string apiStatus = jsonResponse["status"].ToString();
                if (apiStatus.Contains("success"))
                {
                    // Both arrays are cleared before parsing. An exception after this point can
                    // leave them null or only partly filled while the callback gets false.
                    GlobalStatics.hotNumbers = null;
                    GlobalStatics.coldNumbers = null;
                    var jsonData = jsonResponse["data"]["high_low"];
                    var coldNum = jsonData["cold"].AsArray;
                    var hotNum = jsonData["hot"].AsArray;
                    GlobalStatics.hotNumbers = new int[hotNum.Count];
                    GlobalStatics.coldNumbers = new int[coldNum.Count];
                    
                    for (var i = 0; i < hotNum.Count; i++)
                    {
                        GlobalStatics.hotNumbers[i] = hotNum[i].AsInt;
                    }
                    for (var i = 0; i < coldNum.Count; i++)
                    {
                        GlobalStatics.coldNumbers[i] = coldNum[i].AsInt;
                    }

                    // AsArray gives null when recent_winners is missing or is not an array, which
                    // leads to the else branch below.
                    GlobalStatics.recentWinnersArray = jsonResponse["data"]["recent_winners"].AsArray;

                    if (GlobalStatics.recentWinnersArray != null)
                    {
                        var scrollableString = new StringBuilder();
                        // For example, winners named A, B and C produce "A, B, C". The separator
                        // is added only when text already exists, so no comma leads or trails.
                        foreach(JSONNode node in GlobalStatics.recentWinnersArray)
                        {
                            if(scrollableString.Length > 0)
                            {
                                scrollableString.Append(", ");
                            }
                            scrollableString.Append((string)node["name"]);
                        }
                        GlobalStatics.recentwinnersscrollablestring = scrollableString.ToString();
                    }
                    else
                    {
                        GlobalStatics.recentWinnersArray = null;
                        GlobalStatics.recentwinnersscrollablestring =string.Empty;
                    }
                    _resourcesAPIResponse.Invoke(true);
                }
                else
                {
                    _resourcesAPIResponse.Invoke(false);
                }
            }
            catch (Exception)
            {
                _resourcesAPIResponse.Invoke(false);
            }
        }
        else
        {
            _resourcesAPIResponse.Invoke(false);
        }
    }
    // *************************** </Game ODDS and RESOURCE APIS> ***************************

    #region KENO_WATCHED_AD_API
    public delegate void OnWatchAdAPIResponse(bool isError);
    /// <summary>
    /// Reports a watched ad and refreshes the ticket balance. Its callback flag means isError, so
    /// false signals success, the reverse of the other bool callbacks in this class.
    /// </summary>
    public static IEnumerator GetTicketForWatchingAds(OnWatchAdAPIResponse _watchresponse, string adWatched)
    {
        NativePlugin.CheckInternetConnectivity();
        userAccessToken = NativePlugin.getUserAccessToken();
        formatedTimeStamp = Utils.GetTimeStamp(timeStampStringFormat, false);

        var postData = new StringBuilder("{");
        postData.Append("\"access_token\":\"").Append(userAccessToken).Append("\",");
        postData.Append("\"ad_sdk\":\"").Append(adWatched).Append("\",");
        postData.Append("\"timestamp\":\"").Append(formatedTimeStamp).Append("\"}");

        var body = Encoding.UTF8.GetBytes(postData.ToString());
        var headers = new Dictionary<string, string>();
        headers["Device-Info"] = NativePlugin.GetHeaders();
        headers["User-Agent"] = NativePlugin.GetUserAgent();
        headers["Authorization"] = "Keno " + Utils.GenerateEncodedHexUsingHMAC(postData.ToString());

        var httpPostRequest = new WWW(baseAPI + GameConstants.kenoWatchedAdsAPI, body, headers);
        yield return httpPostRequest;
        if (httpPostRequest.error == null)
        {
            var jsonResponse = JSON.Parse(httpPostRequest.text);
            string apiStatus = jsonResponse["status"].ToString();
            // The status is lower-cased first, so this test ignores case, unlike the board-submit
            // check.
            if (apiStatus.ToLower().Contains("success"))
            {
                var jsonData = jsonResponse["data"];
                // The server's balance overwrites GlobalStatics.userTickets rather than being
                // added to it.
                GlobalStatics.userTickets = jsonData["ticket_balance"].AsInt;
                _watchresponse.Invoke(false);
            }
            else
            {
                _watchresponse.Invoke(true);
            }
        }
        else if (httpPostRequest.responseHeaders.ContainsKey("STATUS"))
        {
            // Same 401 handling as SendUserSelection: LoadingScene loads and the callback is
            // skipped.
            if (httpPostRequest.responseHeaders["STATUS"].Contains("401 Unauthorized"))
            {
                SceneManager.LoadScene("LoadingScene");
            }
            else
            {
                _watchresponse.Invoke(true);
            }
        }
        else
        {
            _watchresponse.Invoke(true);
        }
    }
    #endregion

    #region WATERFALL_DOWNLOAD
    public delegate void WaterfallAPIResponse(bool isDownloaded, string waterfall);
    /// <summary>
    /// Fetches the waterfall for one placement and saves its JSON text in PlayerPrefs under
    /// prefName. The callback returns placement so a single handler can tell which of several
    /// downloads finished.
    /// </summary>
    public static IEnumerator DownloadWaterfall(WaterfallAPIResponse _waterfallresponse, string placement, string prefName)
    {
        var headers = new Dictionary<string, string>();
        headers["Device-Info"] = NativePlugin.GetHeaders();
        headers["User-Agent"] = NativePlugin.GetUserAgent();

        var httpGetRequest = new WWW(baseAPI + "/v3/waterfalls/" + appBundleID + ".json?placement=" + placement, null, headers);
        yield return httpGetRequest;
        if (httpGetRequest.error == null)
        {
            var jsonResponse = JSON.Parse(httpGetRequest.text);
            if (jsonResponse != null)
            {
                try
                {
                    var waterfall = jsonResponse["data"]["waterfall"];
                    if (waterfall != null)
                    {
                        PlayerPrefs.SetString(prefName, waterfall.ToString());
                    }
                    else
                    {
                        // A missing waterfall is saved as an empty string, so the key never keeps
                        // a value from an earlier download.
                        PlayerPrefs.SetString(prefName, string.Empty);
                    }
                    _waterfallresponse.Invoke(true, placement);
                }
                catch(Exception)
                {
                    _waterfallresponse.Invoke(false, placement);
                }
            }
            else
            {
                _waterfallresponse.Invoke(false, placement);
            }
        }
        else
        {
            _waterfallresponse.Invoke(false, placement);
        }
    }
    #endregion

    #region ANNOUNCEMENT
    /// <summary>
    /// Has no callback. It sets announcementJson only when data.announcements exists; otherwise,
    /// and on any error, the earlier value stays, so readers must handle null.
    /// </summary>
    public static IEnumerator GetAnnouncement()
    {
        var headers = new Dictionary<string, string>();
        headers["Device-Info"] = NativePlugin.GetHeaders();
        headers["User-Agent"] = NativePlugin.GetUserAgent();

        var httpGetRequest = new WWW(baseAPI + "/v1/announcements.json?type=KenoGeneralMessage", null, headers);
        yield return httpGetRequest;
        if(httpGetRequest.error ==null)
        {
            var jsonResponse = JSON.Parse(httpGetRequest.text);
            if (jsonResponse != null)
            {
                var announcement = jsonResponse["data"]["announcements"];
                if (announcement != null)
                {
                    GlobalStatics.announcementJson = announcement;
                }
            }
        }
    }

    public static IEnumerator DownloadAnnouncementImage(string url)
    {
        // A 4x4 placeholder texture; LoadImageIntoTexture replaces its size and pixels with the
        // downloaded image.
        var texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        var www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            www.LoadImageIntoTexture(texture);
            // Unity's bool conversion is false once the texture object has been destroyed.
            if (texture)
            {
                // The sprite covers the whole texture with its pivot at the centre.
                GlobalStatics.announcementImage = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                // readyToShowAnnouncement starts at 0; this method sets 1 when the sprite is ready
                // and 2 when the download or load fails.
                GlobalStatics.readyToShowAnnouncement = 1;
            }
            else
            {
                GlobalStatics.announcementImage = null;
                GlobalStatics.readyToShowAnnouncement = 2;
            }
        }
        else
        {
            // The unused texture is native memory, so it is freed here.
            UnityEngine.Object.Destroy(texture);
            GlobalStatics.announcementImage = null;
            GlobalStatics.readyToShowAnnouncement = 2;
        }
        www = null;
    }
    #endregion
}
