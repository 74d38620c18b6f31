using System;
using Dravetix.ColorRoad;
using Dravetix.Platform.Android;

/// <summary>
/// Reward videos and other ads over the phone's ad service: asks whether an ad is ready, opens it
/// and hands its open result to the caller.
/// </summary>
public class AdvertisementManager
{
    // One ad plays at a time, so one callback waits for the phone's answer.
    private Action<AdsResult> pendingCallback;

    private AdvertisementManager()
    {
    }

    public bool IsRewardVideoAvailable(string adSceneID)
    {
        return WBServiceProvider.Instance.CheckAdIsReady(adSceneID);
    }

    /// <summary>
    /// Opens the ad; the callback gets Finished when the phone reports it played through, else Fail.
    /// </summary>
    public void Show(string adSceneID, AdsType type, Action<AdsResult> callback)
    {
        // Subscribed for each ad, so a provider made again after a restart is the one listened to.
        var provider = WBServiceProvider.Instance;
        provider.AdsOpenResultEvent -= OnAdsOpenResult;
        provider.AdsOpenResultEvent += OnAdsOpenResult;
        pendingCallback = callback;
        provider.OpenAds(adSceneID);
    }

    private void OnAdsOpenResult(AdsOpenResult result)
    {
        WBServiceProvider.Instance.AdsOpenResultEvent -= OnAdsOpenResult;
        var callback = pendingCallback;
        pendingCallback = null;
        if (callback != null)
        {
            callback(result.result == 0 ? AdsResult.Finished : AdsResult.Fail);
        }
    }

    class Nested
    {
        internal static readonly AdvertisementManager instance = new AdvertisementManager();
    }

    public static AdvertisementManager Instance
    {
        get { return Nested.instance; }
    }
}

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// How an ad ended: Finished when it played through, Fail otherwise.
    /// </summary>
    public enum AdsResult
    {
        Finished,
        Fail
    }
}
