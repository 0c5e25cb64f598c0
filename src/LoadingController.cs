using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start, in LoadingScene: it readies the native side and the API, fetches what the game
/// reads from GlobalStatics and PlayerPrefs, then loads GameScene. APIHandler reloads this scene
/// when the server refuses the access token.
/// </summary>
public class LoadingController : MonoBehaviour
{
    #region MonoBehaviour Methods

    void Start()
    {
        NativePlugin.InitNativePlugin();
        NativePlugin.InitSDKsNative();
        APIHandler.InitAPIParams();

        GlobalStatics.isLoggedIn = NativePlugin.IsLogged();

        StartCoroutine(LoadGameData());
    }

    #endregion

    #region Business Logic Methods

    IEnumerator LoadGameData()
    {
        yield return StartCoroutine(APIHandler.GetKenoOddsData(OnDataDownloaded));
        yield return StartCoroutine(APIHandler.GetGameResources(OnDataDownloaded));
        yield return StartCoroutine(APIHandler.GetAnnouncement());

        // One cached waterfall per ad placement, under the keys AdHandler reads.
        yield return StartCoroutine(APIHandler.DownloadWaterfall(OnWaterfallDownloaded, AdHandler.placementType.Interstitial.ToString(), GameConstants.kWaterfallInterPref));
        yield return StartCoroutine(APIHandler.DownloadWaterfall(OnWaterfallDownloaded, AdHandler.placementType.Refill.ToString(), GameConstants.kWaterfallRefillPref));
        yield return StartCoroutine(APIHandler.DownloadWaterfall(OnWaterfallDownloaded, AdHandler.placementType.RefillClose.ToString(), GameConstants.kWaterfallRefillClosePref));

        SceneManager.LoadScene("GameScene");
    }

    #endregion

    #region CallBack Methods

    // The game runs without what failed: no odds shows the empty odds window, no hot/cold data
    // hides those panels.
    private void OnDataDownloaded(bool isDownloaded)
    {
        if (!isDownloaded)
        {
            Debug.Log("Game data could not be downloaded");
        }
    }

    private void OnWaterfallDownloaded(bool isDownloaded, string placement)
    {
        if (!isDownloaded)
        {
            Debug.Log("Ad waterfall not downloaded: " + placement);
        }
    }

    #endregion
}
