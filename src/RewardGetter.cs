/*
 * Scene singleton that holds the most recent rank reward. Awake registers the instance and
 * OnDisable clears it. Instance searches the scene when none is registered, logging and returning
 * null if the search fails.
 */
using UnityEngine;


public class RewardGetter : MonoBehaviour
{
    public PlayerRankInfoRecord rankInfoRecord;
    static RewardGetter instance;

    public static RewardGetter Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(RewardGetter)) as RewardGetter;
                if (!instance)
                {
                    Debug.Log("Can not find RewardGetter instance");
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }

    public void SetRankRewardInfo(int rank, int exp, int currency)
    {
        // Each call builds a new record, so an earlier reference keeps its old values.
        rankInfoRecord = new PlayerRankInfoRecord();
        rankInfoRecord.rankNumber = rank;
        rankInfoRecord.rankExpReward = exp;
        rankInfoRecord.rankCurrencyReward = currency;
    }
}

public class PlayerRankInfoRecord
{
    public int rankNumber;
    public int rankExpReward;
    public int rankCurrencyReward;

    /// <summary>
    /// A new record reads as rank 0 with no rewards.
    /// </summary>
    public PlayerRankInfoRecord()
    {
        rankCurrencyReward = 0;
        rankExpReward = 0;
        rankNumber = 0;
    }

}
