using Dravetix.DataBinding;
using UnityEngine;

/// <summary>
/// The round's score board: the holes, their levels and ranks, and the player's own entry.
/// </summary>
public class ScoreViewModel : BindableMonoBehaviour
{
    private bool playerIsFlagHead;

    private static ScoreViewModel instance;

    public static ScoreViewModel Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ScoreViewModel)) as ScoreViewModel;
                if (!instance)
                {
                    Debug.Log("Can not find ScoreViewModel instance");
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Whether the player's icon is a flag rather than a head.
    /// </summary>
    public bool PlayerIsFlagHead
    {
        get { return playerIsFlagHead; }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }
}
