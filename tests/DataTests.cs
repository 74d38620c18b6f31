/*
 * Checks GameDataSet's lookups by key, by day and by mode, and that anything not in the tables
 * gives null. Data calls Init before returning the instance, so each lookup runs right after an
 * Init.
 */
using Dravetix.ColorRoad;
using Xunit;

namespace Tests
{
    public class DataTests
    {
        static GameDataSet Data
        {
            get
            {
                GameDataSet.Instance.Init();
                return GameDataSet.Instance;
            }
        }

        [Fact]
        public void LookupsFindRowsByKeyAndGiveNullForUnknownKeys()
        {
            Assert.Equal(UnlockType.Currency, Data.GetAvatarData("Avatar2").UnlockType);
            Assert.Null(Data.GetAvatarData("NoSuchAvatar"));
            Assert.Null(Data.GetCurrencyItemData("Gold"));
            Assert.Equal(500, Data.GetCurrencyUnlockData("Unlock_Gold_500").count);
            Assert.Equal(3, Data.GetAdUnlockData("Unlock_Ad_3").times);
            Assert.Null(Data.GetHintText("NoSuchTag"));
            Assert.Equal(AdCategory.Reward, Data.GetAdvertisementItemData(AdCategory.Reward).Category);
        }

        [Fact]
        public void DailyRewardRowCoversEveryDayOfItsContainer()
        {
            // Days 3 and 7 share one row while day 2 has another, so one row covers a run of days;
            // day 8 lies past every row.
            var row = Data.GetDailyRewardData(3);
            Assert.Same(row, Data.GetDailyRewardData(7));
            Assert.NotSame(row, Data.GetDailyRewardData(2));
            Assert.Null(Data.GetDailyRewardData(8));
        }

        [Fact]
        public void HoleDataComesFromTheTableOfTheMode()
        {
            // Each mode reads its own table: BattleRoyale reads the royale table, Story the hole
            // table, and Normal the solo table. An index a table lacks gives null.
            Assert.Same(Data.royaleHoleDictionary[2], Data.GetHoleData(2, LevelMode.BattleRoyale));
            Assert.Same(Data.holeDataDictionary[2], Data.GetHoleData(2, LevelMode.Story));
            Assert.Same(Data.soloHoleDictionary[2], Data.GetHoleData(2, LevelMode.Normal));
            Assert.Null(Data.GetHoleData(99, LevelMode.Solo));
        }
    }
}
