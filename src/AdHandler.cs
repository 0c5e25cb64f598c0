using UnityEngine;
using SimpleJSON;

/// <summary>
/// The ad panel. It plays a placement's cached waterfall through the Java side, one network after
/// another, and calls onAdCloseStartDraw when the player closes it or when no network had an ad.
/// </summary>
public class AdHandler : MonoBehaviour
{
    #region Member Variables 📝
    public enum placementType { Interstitial, Refill, RefillClose }

    public delegate void OnAdClose();
    public OnAdClose onAdCloseStartDraw;

    public GameObject closeButton;

    private JSONArray waterfall;
    private int networkIndex;
    private placementType currentPlacement;
    #endregion

    #region Business Logic Methods

    public void InitWaterfall(placementType placement, OnAdClose adCloseHandler)
    {
        onAdCloseStartDraw += adCloseHandler;
        currentPlacement = placement;

        gameObject.SetActive(true);
        closeButton.SetActive(false);

        // LoadingController caches each placement's waterfall under its own key.
        string prefName = GameConstants.kWaterfallInterPref;
        if (placement == placementType.Refill)
        {
            prefName = GameConstants.kWaterfallRefillPref;
        }
        else if (placement == placementType.RefillClose)
        {
            prefName = GameConstants.kWaterfallRefillClosePref;
        }

        JSONNode cachedWaterfall = JSON.Parse(PlayerPrefs.GetString(prefName, string.Empty));
        waterfall = (cachedWaterfall == null) ? null : cachedWaterfall.AsArray;
        networkIndex = -1;
        PlayNextNetwork();
    }

    private void PlayNextNetwork()
    {
        networkIndex++;
        if (waterfall == null || networkIndex >= waterfall.Count)
        {
            // No network is left: the panel closes by itself on the next frame, once the caller
            // has set up the state that its close handler reads.
            Invoke("CloseAd", 0f);
            return;
        }
        NativePlugin.PlayNativeIntersAds(gameObject.name, waterfall[networkIndex], currentPlacement.ToString());
    }

    public void EnableCloseButton(string reason)
    {
        closeButton.SetActive(true);
    }

    //close button click
    public void CloseAd()
    {
        // Hidden first, so a handler that starts the next ad shows the panel again.
        gameObject.SetActive(false);
        if (onAdCloseStartDraw != null)
        {
            onAdCloseStartDraw();
        }
    }

    #endregion

    #region CallBack Methods

    //the Java side found no ad on this network
    public void AdFailed(string network)
    {
        PlayNextNetwork();
    }

    #endregion
}
