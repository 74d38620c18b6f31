/*
 * Row types read into the containers, plus item references and rewards. Each is a plain set of
 * public fields with no checks, so any range or default comes from where the rows are filled.
 */
using System;
using System.Collections.Generic;

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// ItemReferenceData holds the same pair as fields but does not implement this interface.
    /// </summary>
    public interface IItemData
    {
        ItemType ItemType { get; set; }
        string ItemID { get; set; }
    }

    public class ItemReferenceData
    {
        public ItemType ItemType;
        public string ItemID;
    }

    /// <summary>
    /// An item reference plus how many of it are given.
    /// </summary>
    public class Reward
    {
        public ItemType ItemType;
        public string ItemID;
        public int Amount;
    }

    public class HintItemData
    {
        public string Tag;
        public string Description;
    }

    public class PlayerLevelData
    {
        public int Level;
        public int Experience;
    }

    public class GameRewardData
    {
        public int Rank;
        public int ExperienceReward;
        public int CurrencyReward;
    }

    public class SoloRewardData
    {
        /// <summary>
        /// An int here, unlike the string ItemID of the other rows.
        /// </summary>
        public int ItemID;
        public float Progress;
        public int ExperienceReward;
        public int CurrencyReward;
    }

    public class GameSceneData
    {
        public string ItemID;
        public string ItemName;
        public string PrefabName;
        public string SceneName;
        public SceneType SceneType;
        public UnlockType UnlockType;
        public int Sort;
    }

    public class HoleItemData
    {
        public int Level;
        public float HoleScale;
        public float MoveSpeed;
        public int ExpData;
        public float CameraUpRate;
        public int RewardExp;
    }

    public class MissionData
    {
        public int MissionID;
    }

    public class KPIConfig
    {
        public KPIType Type;
    }

    public class TermlyRewardData
    {
        public string ItemID;
        public ItemReferenceData ItemRef;
        /// <summary>
        /// A TimeSpan, so the row gives a length of time rather than a point in time.
        /// </summary>
        public TimeSpan TermlyTime;
    }

    public class Translation
    {
        public int ID;
        public string Text;
    }
}
