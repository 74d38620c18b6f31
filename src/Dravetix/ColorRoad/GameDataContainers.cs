/*
 * Holders that group game tables as lists of row objects. None has logic, and no list is created
 * here, so each stays null until something assigns it.
 */
using System.Collections.Generic;

namespace Dravetix.ColorRoad
{
    public class PlayerLevelContainer
    {
        public List<PlayerLevelData> PlayerLevelItems;
    }

    public class AvatarContainer
    {
        public List<AvatarData> AvatarItems;
    }

    public class AssetsContainer
    {
        public List<AssetsData> AssetsItems;
    }

    public class UnlockContainer
    {
        /// <summary>
        /// Two row types kept in separate lists, AdUnlockData and CurrencyUnlockData.
        /// </summary>
        public List<AdUnlockData> AdUnlockItems;
        public List<CurrencyUnlockData> CurrencyUnlockItems;
    }

    public class NameContainer
    {
        public List<string> NameDataItems;
    }

    public class GameRewardContainer
    {
        /// <summary>
        /// GameRewardItems and RoyaleRewardItems share GameRewardData, whose rows carry a Rank;
        /// solo rows use SoloRewardData with a Progress instead.
        /// </summary>
        public List<GameRewardData> GameRewardItems;
        public List<SoloRewardData> SoloRewardItems;
        public List<GameRewardData> RoyaleRewardItems;
    }

    public class GameSceneContainer
    {
        public List<GameSceneData> GameSceneItems;
    }

    public class HoleDataContainer
    {
        /// <summary>
        /// All three lists use the same HoleItemData row type.
        /// </summary>
        public List<HoleItemData> HoleItems;
        public List<HoleItemData> RoyaleHoleItems;
        public List<HoleItemData> SoloHoleItems;
    }

    public class AdvertisementContainer
    {
        public List<AdvertisementItem> AdvertisementItems;
    }

    public class ProductContainer
    {
        public List<ProductData> Products;
    }

    public class KPIContainer
    {
        public List<KPIConfig> configItems;
    }

    public class MissionContainer
    {
        public List<MissionData> MissionItems;
    }

    public class DailyRewardContainer
    {
        public List<DailyRewardData> DailyRewardItems;
        public List<TermlyRewardData> TermlyRewardItems;
    }
}
