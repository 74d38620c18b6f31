/*
 * Provides one data manager, found or created on the first GetInstance call, which sets up the bag
 * and player singletons then and clears them when the object is destroyed.
 */
using Newtonsoft.Json;
using UnityEngine;

public class GameDataManager : MonoBehaviour
{
    static GameDataManager instance;

    public string NextSceneName { get; set; }

    public static GameDataManager GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<GameDataManager>();
            if (instance == null)
            {
                GameObject go = new GameObject("GameDataManager");
                instance = go.AddComponent<GameDataManager>();
            }
            // Init runs on first access, whether this created the object or found it in the scene.
            instance.Init();
        }

        return instance;
    }

    /// <summary>
    /// Keeps the object, and the singletons it set up, across scene loads.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    void OnDestroy()
    {
        Cleaner();
    }

    void Init()
    {
        BagManager.Instance.CreateInstance();
        PlayerCharacter.Instance.InitInstance();
    }

    void Cleaner()
    {
        BagManager.Instance.ClearInstance();
        PlayerCharacter.Instance.ClearInstance();
    }
}
