/*
 * Loads a scene. By default it stores the target in GameDataManager.NextSceneName and opens the
 * loading scene, which reads that name; when isUseAsyn is false it loads the target directly and
 * frees unused memory. An empty name or a missing GameDataManager does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoaderManager
{
    public static bool isUseAsyn = true;

    public static void LoadScene(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName) || GameDataManager.GetInstance() == null)
            return;
        
        GameDataManager.GetInstance().NextSceneName = sceneName;

        if (isUseAsyn)
        {
            SceneManager.LoadScene("SceneLoader");
        }
        else
        {
            SceneManager.LoadScene(sceneName);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }


    public static void LoadStartScene()
    {
        SceneManager.LoadScene("Start");
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

}
