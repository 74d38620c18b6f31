using UnityEngine;

/// <summary>
/// 截图调试类
/// </summary>
public static class ScreenshotController
{
    /// <summary>暂存的截图图片文件</summary>
    public static string ScreenshotName = "screenshot.png";

    /// <summary>
    /// 截图
    /// </summary>
    public static  void CaptureGameshot()
    {
       //暂不需要
    }


    /// <summary>
    /// 分享截图
    /// </summary>
    /// <param name="text">嵌在图片中的文字</param>
    /// <param name="link">嵌在图片中的链接</param>
    public static  void ShareScreenshotWithText(string text, string link)
    {
        // persistentDataPath is writable on device; the file name comes from ScreenshotName.
        string screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;
    }
}
