/*
 * An editor helper reads a text file of URLs, keeps lines containing http but not https, appends
 * .jpg to each, and downloads them one after another into numbered files named savaPath plus the
 * index plus .png. LoadNameData has no members.
 */
using Dravetix.ExcelSerializer;
using UnityEngine;

public class LoadNameData : MonoBehaviour
{

}

public class DownLoadTexture : MonoBehaviour
{
    public System.Collections.Generic.List<string> urls = null;
    public string fileName = @"D:\HeadIcon\HeadFile.txt";
    public string savaPath = @"D:\HeadIcon\headIconA";
    void DownLoadAllImages(string url, string localPath)
    {
        using System.Net.WebClient wc = new System.Net.WebClient();
        // DownloadFile blocks until done and writes the downloaded bytes as they are.
        wc.DownloadFile(url, localPath);
    }

    System.Collections.IEnumerator LoadImg(string url, string localPath)
    {
        // Coroutine variant: waits for the request, then re-encodes the texture as PNG before
        // writing it.
        WWW www = new WWW(url);
        yield return www;
        var  texture2d = www.texture;
        byte[] bytes = texture2d.EncodeToPNG();
        System.IO.File.WriteAllBytes(localPath, bytes);
		yield break;
    }

    /// <summary>
    /// Runs from the component's context menu in the inspector.
    /// </summary>
    [ContextMenu(@"DownLoad")]
    public void DownLoadAction()
    {
        //读取HeadFile.txt让后 下载图片
       
         if (urls == null)
            {
            urls = new System.Collections.Generic.List<string>();
        }
            urls.Clear();
        string []fileinfos = System.IO.File.ReadAllLines(fileName);
        for (int i = 0; i < fileinfos.Length; i++)
        {
           var info = fileinfos[i];
            if (info.Contains("https"))
            {
                continue;
            }
            if (info.Contains("http") == false)
            {
                continue;
            }
            urls.Add(info +".jpg");
        
           // The check follows the Add, so lines up to index 101 are examined and at most 102 URLs
           // are kept.
           if (i > 100)
            {
                break;
            }
        }
        if (urls.Count == 0)
        {
            return;
        }
        for (int i = 0; i < urls.Count; i++)
        { 
            var savapath = savaPath  + i.ToString() + ".png";
            DownLoadAllImages(urls[i], savapath);
        }
    }
}
