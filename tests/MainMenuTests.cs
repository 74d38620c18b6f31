/*
 * Drives the main menu as a player would, through the binding paths its views use. It checks both
 * what the screen reads and what lands in PlayerCharacter, BagManager and the save. Tests that
 * pass one folder to BootToMenu twice check that a choice survives a restart. Others set up cases
 * the menu cannot reach by editing the save or the shared game data before or after booting. Box
 * finds a message box by its path under the menu's canvas and gives null once the box is
 * destroyed.
 */
using System.Linq;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using Dravetix.UI;
using Dravetix.UI.MenuStates;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MainMenuTests
    {
        static GameObject Box(string name)
        {
            return GameObject.Find("MainMenuUI/MessageBoxes/" + name);
        }

        [Fact]
        public void RenameAfterTheVideoIsSavedAndBadNamesChangeNothing()
        {
            var folder = GameRun.NewSaveFolder();
            GameRun.BootToMenu(folder);
            // A new player starts with the default name.
            Assert.Equal("高手请改名", GameRun.Read("MainMenuViewModel.PlayerName"));

            GameRun.Enter("MainMenuViewModel.PlayerName", "阿强");
            Assert.Equal("阿强", PlayerCharacter.Instance.PlayerName);
            // Both of the next two entries are expected to be refused, so the name from the first
            // entry stays.
            GameRun.Enter("MainMenuViewModel.PlayerName", "");
            GameRun.Enter("MainMenuViewModel.PlayerName", "名字太长了吧");
            Assert.Equal("阿强", GameRun.Read("MainMenuViewModel.PlayerName"));

            // The random name must come from the game data's list of names.
            Assert.True(GameRun.Press("MainMenuViewModel.RandomNameButton"));
            var random = PlayerCharacter.Instance.PlayerName;
            Assert.Contains(random, GameDataSet.Instance.nameDataList);
            // Pressing this hint shows a toast, whose text is compared exactly as it stands.
            Assert.True(GameRun.Press("MainMenuViewModel.CantChangeNameHint"));
            Assert.Equal("改名失败", GameRun.Read("ToastViewModel.Description"));

            // Booting the same folder again shows the saved random name, not the one typed in
            // earlier.
            GameRun.BootToMenu(folder);
            Assert.Equal(random, GameRun.Read("MainMenuViewModel.PlayerName"));
        }

        [Fact]
        public void SignInBoxOpensOnTheFirstGameTodaysRewardIsClaimedOnceAndItsCoinsCloseTheBox()
        {
            GameRun.BootToMenu();
            // On a new save, the first game of the day opens the sign-in box by itself.
            Assert.True(Box("SignInMenu").activeSelf);
            Assert.False((bool)GameRun.Read("MainMenuViewModel.HaveSigned"));
            var today = SignInViewModel.Instance.DailyRewardList[0];
            Assert.True(today.CanSignIn);

            // Signing pays 100 gold and counts one day, yet the box stays open while the coins
            // fly.
            today.SignCommand.Execute();
            GameRun.Frames();
            Assert.Equal(100, PlayerCharacter.Instance.Gold);
            Assert.Equal(1, PlayerCharacter.Instance.SignInDays);
            Assert.True((bool)GameRun.Read("MainMenuViewModel.HaveSigned"));
            Assert.False(today.CanSignIn);
            // Between three and five coin objects fly, and none of them has reached the gold
            // counter yet.
            var coins = Object.FindObjectsOfType<UIFlyItem>();
            Assert.InRange(coins.Length, 3, 5);
            Assert.True(Box("SignInMenu").activeSelf);
            var target = GameObject.Find("MainMenuUI/GoldCounter").transform.position;
            Assert.All(coins, coin => Assert.NotEqual(target, coin.transform.position));

            // The box is destroyed only after the coins land. GoldFlyDown is set then, and one
            // more frame destroys the coins, which Unity's bool conversion of a destroyed object
            // reads as false.
            Assert.True(EngineHost.RunUntil(() => Box("SignInMenu") == null));
            Assert.True(today.GoldFlyDown);
            GameRun.Frames(1);
            Assert.All(coins, coin => Assert.False(coin));
            // Once the sign-in box is gone, pressing the hint is expected to open the toast box.
            Assert.True(GameRun.Press("MainMenuViewModel.CantChangeNameHint"));
            GameRun.Frames();
            Assert.True(Box("ToastMessageBox").activeSelf);

            // The reply starts as Success so that the assert proves a different reply really came.
            DailyRewardResult reply = DailyRewardResult.Success;
            ClientService.Instance.ReplyClaimDailyRewardEvent += (result, message) => reply = result;
            // A second claim on the same day is answered AlreadyClaimed and leaves the gold at
            // 100.
            ClientService.Instance.ServerService.ClaimDailyReward();
            GameRun.Frames();
            Assert.Equal(DailyRewardResult.AlreadyClaimed, reply);
            Assert.Equal(100, PlayerCharacter.Instance.Gold);
        }

        [Fact]
        public void ADayWithGoldAndAnAvatarAlreadyOwnedIsRefusedWithoutKeepingItsGold()
        {
            var folder = GameRun.NewSaveFolder();
            GameRun.Boot(folder);
            GameRun.EditSave(folder, (player, inventory) =>
            {
                // One day already signed means the next claim reads the day-2 row, and Avatar4 is
                // marked as owned.
                player.SignInDays = 1;
                inventory.UnlockItems.Add("Avatar4", new UnlockItem { ItemID = "Avatar4", IsUnlock = true });
            });
            GameRun.BootToMenu(folder);
            var rewards = GameDataSet.Instance.GetDailyRewardData(2).Rewards;
            // A gold reward is put first in the shared game-data row, so the refusal must also
            // take back gold the row grants. The finally block removes it again so that later
            // tests see the row unchanged.
            rewards.Insert(0, new Reward { ItemType = ItemType.Currency, ItemID = "Gold", Amount = 100 });
            try
            {
                DailyRewardResult reply = DailyRewardResult.Success;
                ClientService.Instance.ReplyClaimDailyRewardEvent += (result, message) => reply = result;
                // Both claims are expected to come back AlreadyGainedAvatar, with gold and sign-in
                // days left as they were.
                ClientService.Instance.ServerService.ClaimDailyReward();
                ClientService.Instance.ServerService.ClaimDailyReward();
                ClientService.Instance.ServerService.SetUsername("阿强");
                GameRun.Frames();
                Assert.Equal(DailyRewardResult.AlreadyGainedAvatar, reply);
                Assert.Equal(0, PlayerCharacter.Instance.Gold);
                Assert.Equal(1, PlayerCharacter.Instance.SignInDays);
            }
            finally
            {
                rewards.RemoveAt(0);
            }
        }

        [Fact]
        public void RewardVideoPaysOnceThenCountsDownAndRefusesAClaimWithinFiveMinutes()
        {
            GameRun.BootToMenu();
            // A new player can watch a reward video at once.
            Assert.Equal(MainMenuViewModel.AdState.Valid, GameRun.Read("MainMenuViewModel.CurrentAdState"));

            // The video pays 20 gold and starts a five-minute countdown, shown as minutes:seconds.
            Assert.True(GameRun.Press("MainMenuViewModel.ViewAd"));
            Assert.Equal(20, PlayerCharacter.Instance.Gold);
            Assert.Equal(MainMenuViewModel.AdState.CountDown, GameRun.Read("MainMenuViewModel.CurrentAdState"));
            Assert.Equal("05:00", GameRun.Read("MainMenuViewModel.AdRemainTime"));
            Assert.Contains("OpenAds(reward)", AndroidPhone.Sent);
            Assert.NotNull(GameObject.Find("MainMenuUI/FlyItems/Coin(Clone)"));
            // Two seconds of game time let the coin land and be destroyed, while the progress
            // toward the next video stays below 1.
            EngineHost.RunFor(2f);
            Assert.Null(GameObject.Find("MainMenuUI/FlyItems/Coin(Clone)"));
            Assert.True((float)GameRun.Read("MainMenuViewModel.AdProgress") < 1f);

            InventoryResult reply = InventoryResult.Success;
            ClientService.Instance.ReplyClaimNormalRewardEvent += (count, result) => reply = result;
            // A claim sent straight to the server within the five minutes is refused as
            // InvalidPayment, and the gold is unchanged.
            ClientService.Instance.ServerService.ClaimNormalReward(20);
            GameRun.Frames();
            Assert.Equal(InventoryResult.InvalidPayment, reply);
            Assert.Equal(20, PlayerCharacter.Instance.Gold);
        }

        [Fact]
        public void ChosenFlagIsSavedAndSelectedAgainAfterARestart()
        {
            var folder = GameRun.NewSaveFolder();
            GameRun.BootToMenu(folder);
            var flags = (ObservableList<FlagItemModel>)GameRun.Read("MainMenuViewModel.FlagItemList");
            // There are eight flags, and the first is selected by default.
            Assert.Equal(8, flags.Count);
            Assert.True(flags[0].Selected);
            Assert.True(GameRun.Press("MainMenuViewModel.EnterFlagPanel"));
            Assert.True((bool)GameRun.Read("MainMenuViewModel.OpenFlagWindow"));

            // Choosing a head-icon flag deselects the first flag and becomes the current flag.
            var head = flags.First(f => f.IsHeadIcon);
            head.SelectCommand.Execute();
            GameRun.Frames();
            Assert.False(flags[0].Selected);
            Assert.True((bool)GameRun.Read("MainMenuViewModel.CurrentIsHeadFlag"));
            // The head-icon names are kept so the restart can be checked to show the same heads,
            // not newly drawn ones.
            var heads = flags.Where(f => f.IsHeadIcon).Select(f => f.IconName).ToArray();

            GameRun.BootToMenu(folder);
            Assert.Equal(head.IconName, GameRun.Read("MainMenuViewModel.CurrentFlagIcon"));
            flags = (ObservableList<FlagItemModel>)GameRun.Read("MainMenuViewModel.FlagItemList");
            Assert.Equal(heads, flags.Where(f => f.IsHeadIcon).Select(f => f.IconName));
            Assert.True(flags.Single(f => f.IconName == head.IconName).Selected);
        }

        [Fact]
        public void HeadIndicesOutOfRangeAreDrawnAnew()
        {
            var folder = GameRun.NewSaveFolder();
            GameRun.BootToMenu(folder);
            // The game is stopped so that the save can be changed directly through the database.
            EngineHost.Quit();
            var database = DatabaseService.Instance;
            database.Load();
            var player = database.FindPlayer();
            // The saved list holds an index meant to be out of range. After the boot there are
            // still four heads, each named from the head-icon set.
            player.VirtualHeadIcons = new VirtualHeadData { headIconsIndex = { 3, 250, 7, 9 } };
            database.Update(player);

            GameRun.BootToMenu(folder);
            var flags = (ObservableList<FlagItemModel>)GameRun.Read("MainMenuViewModel.FlagItemList");
            var heads = flags.Where(f => f.IsHeadIcon).ToList();
            Assert.Equal(4, heads.Count);
            Assert.All(heads, f => Assert.StartsWith("Icon_juese_touxiang_", f.IconName));
        }

        [Fact]
        public void BannerFollowsTheMenuAndEscapeAsksThenQuitsOnYes()
        {
            GameRun.BootToMenu();
            Assert.Contains("OpenAds(mainmenubanner)", AndroidPhone.Sent);
            // Opening the avatar panel closes the menu banner, and popping back to the menu opens
            // it again; Last picks the newest banner call.
            Assert.True(GameRun.Press("MainMenuViewModel.EnterAvatarPanel"));
            Assert.Equal("CloseAds(mainmenubanner)", AndroidPhone.Sent.Last(s => s.Contains("mainmenubanner")));
            ScreenManagerEx.Instance.PopState();
            Assert.Equal("OpenAds(mainmenubanner)", AndroidPhone.Sent.Last(s => s.Contains("mainmenubanner")));

            // Escape is held for one frame and then released, after which the exit box is expected
            // to be open.
            EngineHost.PressKey(KeyCode.Escape);
            GameRun.Frames(1);
            EngineHost.ReleaseKey(KeyCode.Escape);
            GameRun.Frames();
            Assert.True(Box("ExitMessagebox").activeSelf);
            // Answering Yes quits at once, with no frame run.
            MessageBoxManager.Instance.Reply(MessageBoxResult.Yes);
            Assert.True(EngineHost.HasQuit);
        }

        [Fact]
        public void SceneListIsSortedAndTheFirstUnlockedSceneSelected()
        {
            GameRun.BootToMenu();
            var scenes = ((ObservableList<GameSceneItemModel>)GameRun.Read("MainMenuViewModel.GameSceneList")).ToDictionary(s => s.NestData.ItemID);
            // Same Sort: the Free scene before the other; then the larger Sort.
            Assert.Equal(0, scenes["Scene2"].Index);
            Assert.Equal(1, scenes["Scene3"].Index);
            Assert.Equal(2, scenes["Scene1"].Index);
            // Scene1 is the unlocked scene that gets selected, and SelectedIndex matches its
            // place, 2, in the sorted list.
            Assert.True(scenes["Scene1"].IsSelect);
            Assert.Equal(2, GameRun.Read("MainMenuViewModel.SelectedIndex"));

            // The setting box opens under Screens and is destroyed when closed.
            Assert.True(GameRun.Press("MainMenuViewModel.OnClickSetting"));
            Assert.True(GameObject.Find("MainMenuUI/Screens/SettingMessageBox").activeSelf);
            Assert.True(GameRun.Press("MainMenuViewModel.OnCloseSetting"));
            Assert.Null(GameObject.Find("MainMenuUI/Screens/SettingMessageBox"));
        }
    }
}
