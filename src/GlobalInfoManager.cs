/*
 * Holds the current scene type and scene asset name in one shared instance, reached through the
 * static Instance property.
 */
using UnityEngine;

public class GlobalInfoManager
{
    public GlobalInfoManager(){}

    private class Nested
    {
        /// <summary>
        /// The shared instance is created by the nested class's static initialization; the public
        /// constructor still lets other instances be made.
        /// </summary>
        internal static readonly GlobalInfoManager instance = new GlobalInfoManager();
    }

    public static GlobalInfoManager Instance
    {
        get
        {
            return Nested.instance;
        }
    }

    public SceneType CurrentGameSceneType { get; set; }
    public string CurrentSceneAssets { get; set; }
}
