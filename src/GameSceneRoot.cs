/*
 * On wake, moves this object under the LevelItemManager singleton's transform, so scene roots are
 * grouped beneath the level manager.
 */
using UnityEngine;

public class GameSceneRoot : MonoBehaviour
{
    private void Awake()
    {
        this.transform.SetParent(LevelItemManager.Instance.transform);
    }
}
