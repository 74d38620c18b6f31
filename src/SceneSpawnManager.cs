/*
 * On Awake, turns on each listed spawn root whose scene type equals the current game scene type
 * and turns off every other one. If several entries share the current type, all of them are turned
 * on.
 */
using UnityEngine;

public class SceneSpawnManager : MonoBehaviour
{
    public SceneSpawnConfig[] sceneSpawnConfig;

    private void Awake()
    {

        foreach ( SceneSpawnConfig config in sceneSpawnConfig)
        {
            if (GlobalInfoManager.Instance.CurrentGameSceneType == config.type)
                config.spawnManagerRoot.SetActive(true);
            else
                config.spawnManagerRoot.SetActive(false);
        }
    }

    /// <summary>
    /// An inspector-editable pairing of a scene type with the root object that is switched for it.
    /// </summary>
    [System.Serializable]
    public class SceneSpawnConfig
    {
        public SceneType type;
        public GameObject spawnManagerRoot;
        
    }

}
