/*
 * Sets every listed object active when inGame is true (the default) and inactive when false,
 * calling SetActive only when activeInHierarchy differs from that.
 */
using UnityEngine;

public class PlayerItem : MonoBehaviour
{
    public GameObject[] hideInGameItems;

    public void InitPlayerPrefab(bool inGame = true)
    {
        if (inGame)
        {
            foreach (GameObject go in hideInGameItems)
            {
                if (!go.activeInHierarchy)
                {
                    go.SetActive(true);
                }
            }
        }
        else
        {
            foreach (GameObject go in hideInGameItems)
            {
                if (go.activeInHierarchy)
                {
                    go.SetActive(false);
                }
            }
        }
    }
}
