/*
 * Stores the scenes to load and switches to the LevelLoader scene, whose loader reads
 * sceneSequence and loads the scenes in order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景切换
/// </summary>
public class LevelLoaderManager
{
    /// <summary>
    /// 场景序列
    /// </summary>
    public static string[] sceneSequence;

    public static void LoadScene(params string[] sceneNames)
    {
        // Set before the switch, because the loader reads it as soon as its scene starts.
        sceneSequence = sceneNames;
        SceneManager.LoadScene("LevelLoader");
    }

    public static bool isUseAsyn = true;
}
