/*
 * Requests the platform's splash ad on Start; CloseSplash asks the same provider to close it under
 * the same key.
 */
using Dravetix.Platform.Android;
using UnityEngine;

public class SplashAdController : MonoBehaviour
{
    void Start()
    {
        OpenSplash();
    }
    void OnDestroy()
    {
    }
    private void OpenSplash()
    {
        WBServiceProvider.Instance.OpenAds("splash");
    }
    //关闭闪屏广告调用即可
    private void CloseSplash()
    {
        WBServiceProvider.Instance.CloseAds("splash");
    }
}
