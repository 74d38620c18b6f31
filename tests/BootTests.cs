/*
 * Boots the game through GameRun on fresh or reused save folders. It checks what a first boot
 * creates, what a second boot on the same folder reads back, and how an edited save is taken up.
 * Passing one folder to Boot twice is what turns the second run into a restart rather than a new
 * player.
 */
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
            // A new folder holds no save yet, so this boot takes the new-player path.
            GameRun.Boot(GameRun.NewSaveFolder());

            Assert.Empty(EngineHost.Errors);
            // Start only boots the game: once the main menu is reached, the test expects Start to
            // be unloaded.
            Assert.False(EngineHost.IsLoaded("Start"));
            // Five rows in the avatar table show that the game data was read during boot.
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
            // Only the default unlocks exist: Avatar2 has no entry at all, rather than an entry
            // whose IsUnlock is false.
            Assert.True(BagManager.Instance.UnlockItemDictionary["Avatar1"].IsUnlock);
            Assert.True(BagManager.Instance.UnlockItemDictionary["Building1"].IsUnlock);
            Assert.False(BagManager.Instance.UnlockItemDictionary.ContainsKey("Avatar2"));
            // The splash ad is checked by name in the list of calls sent to the phone side.
            Assert.Contains("OpenAds(splash)", AndroidPhone.Sent);
        }

        [Fact]
        public void ChangesOfOneRunAreThereAfterARestart()
        {
            // The same folder is booted twice, and the second Boot quits the first game, so only
            // what reached the save can carry over.
            var folder = GameRun.NewSaveFolder();
            GameRun.Boot(folder);
            string userID = PlayerCharacter.Instance.PlayerMsg.UserID;
            var firstStart = PlayerCharacter.Instance.LastStartGameTime;
            var server = ClientService.Instance.ServerService;
            server.SetUsername("阿强");
            // Claiming 350 and then spending 300 on Avatar3 leaves 50. The total is checked before
            // the restart so that a wrong sum is not blamed on saving.
            server.ClaimNormalReward(350);
            server.UnlockItems("Avatar3", ItemType.Avatar, 300);
            // A few frames run so that the results of the three requests reach PlayerCharacter
            // before it is read.
            GameRun.Frames();
            Assert.Equal(50, PlayerCharacter.Instance.Gold);

            GameRun.Boot(folder);

            var player = PlayerCharacter.Instance;
            Assert.Equal(userID, player.PlayerMsg.UserID);
            Assert.Equal("阿强", player.PlayerName);
            Assert.Equal(50, player.Gold);
            // The check uses >= rather than > because both boots can fall within the same clock
            // tick.
            Assert.True(player.LastStartGameTime >= firstStart);
            Assert.True(BagManager.Instance.UnlockItemDictionary["Avatar3"].IsUnlock);
        }

        [Fact]
        public void AGameDataManagerAlreadyInTheSceneStillTakesTheNewSave()
        {
            GameRun.Boot(GameRun.NewSaveFolder());
            string firstUser = PlayerCharacter.Instance.PlayerMsg.UserID;
            // The game is quit first so that the GameDataManager added next is already in the
            // scene before Start loads.
            EngineHost.Quit();
            EngineHost.PersistentDataPath = GameRun.NewSaveFolder();
            // This manager exists before the boot, so the test checks that it still reads the new
            // folder's save instead of keeping the first run's player.
            new GameObject("GameDataManager").AddComponent<GameDataManager>();
            EngineHost.Start("Start");
            Assert.True(EngineHost.RunUntil(() => EngineHost.IsLoaded("MainMenu")));

            Assert.NotEqual(firstUser, PlayerCharacter.Instance.PlayerMsg.UserID);
            Assert.False(string.IsNullOrEmpty(PlayerCharacter.Instance.PlayerMsg.UserID));
        }

        [Fact]
        public void APlayerLevelPastTheTableReadsNoNextThreshold()
        {
            var folder = GameRun.NewSaveFolder();
            GameRun.Boot(folder);
            // Level 6 is written straight into the stopped game's save, past the levels the table
            // covers.
            GameRun.EditSave(folder, (player, inventory) => player.Level = 6);
            GameRun.BootToMenu(folder);

            Assert.Equal(6, PlayerCharacter.Instance.Level);
            // With no next row, the next threshold reads 0, and the menu shows it as the string
            // "0".
            Assert.Equal(0, PlayerCharacter.Instance.NextLevelExp);
            Assert.Equal("0", GameRun.Read("MainMenuViewModel.NextLevelExp"));
        }
    }
}
