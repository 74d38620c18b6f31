using System;
using Dravetix.ColorRoad;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void FirstBootLoadsDataMakesNewPlayerPushesRepairsAndReachesMainMenu()
        {
            GameRun.Boot(GameRun.NewSaveFolder());

            Assert.Empty(EngineHost.Errors);
            Assert.False(EngineHost.IsLoaded("Start"));
            Assert.Equal(5, GameDataSet.Instance.avatarDataDictionary.Count);
            var player = PlayerCharacter.Instance;
            Assert.False(string.IsNullOrEmpty(player.PlayerMsg.UserID));
            Assert.Equal("高手请改名", player.PlayerName);
            Assert.Equal(1, player.Level);
            Assert.Equal(0, player.Gold);
            Assert.Equal("Avatar1", player.CurrentAvatar);
            // BeginGame's repairs: the old-save flag default and the default unlocks.
            Assert.Equal("ICON_qizi_1", player.PlayerMsg.FlagName);
            Assert.True(player.PlayerMsg.DailyFirstGame);
            Assert.True(BagManager.Instance.UnlockItemDictionary["Avatar1"].IsUnlock);
            Assert.True(BagManager.Instance.UnlockItemDictionary["Building1"].IsUnlock);
            Assert.False(BagManager.Instance.UnlockItemDictionary.ContainsKey("Avatar2"));
            Assert.Contains("OpenAds(splash)", AndroidPhone.Sent);
        }

        [Fact]
        public void ChangesOfOneRunAreThereAfterARestart()
        {
            var folder = GameRun.NewSaveFolder();
            GameRun.Boot(folder);
            string userID = PlayerCharacter.Instance.PlayerMsg.UserID;
            var firstStart = PlayerCharacter.Instance.LastStartGameTime;
            var server = ClientService.Instance.ServerService;
            server.SetUsername("阿强");
            server.ClaimNormalReward(50);
            server.UnlockItems("Avatar3", ItemType.Avatar, 1);
            GameRun.Frames();
            Assert.Equal(50, PlayerCharacter.Instance.Gold);

            GameRun.Boot(folder);

            var player = PlayerCharacter.Instance;
            Assert.Equal(userID, player.PlayerMsg.UserID);
            Assert.Equal("阿强", player.PlayerName);
            Assert.Equal(50, player.Gold);
            Assert.True(player.LastStartGameTime >= firstStart);
            var avatar3 = BagManager.Instance.UnlockItemDictionary["Avatar3"];
            Assert.False(avatar3.IsUnlock);
            Assert.Equal(2, avatar3.UnlockRemainTimes);
        }

        [Fact]
        public void DatabaseMakesANewPlayerOnceAndReadsBackWhatWasSaved()
        {
            EngineHost.Quit();
            EngineHost.PersistentDataPath = GameRun.NewSaveFolder();
            var database = DatabaseService.Instance;

            Assert.False(database.Load());
            var player = database.FindPlayer();
            Assert.Equal(1, player.Level);
            player.Gold = 123;
            database.Update(player);
            var inventory = database.FindInventory();
            var expiry = new DateTime(2026, 5, 6, 7, 8, 9);
            inventory.TermlyItems.Add("T", new TermlyItem { ItemID = "T", RefID = "Avatar5", State = TermlyState.OnTime, UnlockTime = expiry });
            database.Update(inventory);
            database.FindState().TutorialFlag = 5;
            database.Update(database.FindState());

            Assert.True(database.Load());
            Assert.Equal(player.UserID, database.FindPlayer().UserID);
            Assert.Equal(123, database.FindPlayer().Gold);
            Assert.Equal(expiry, database.FindInventory().TermlyItems["T"].UnlockTime);
            Assert.Equal(5u, database.FindState().TutorialFlag);
            database.Shutdown();
        }
    }
}
