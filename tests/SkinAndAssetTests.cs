/*
 * Checks buying and keeping skins and scene assets through the menu view models and the client's
 * server service. Tests press and read view-model members by name through GameRun, then check the
 * player's gold, the equipped avatar and the unlocked items, and reboot from the same save folder
 * to see what persisted. Listen and lastUnlock capture unlock replies, and HintShown both reads
 * and dismisses the hint box, so it has to be called right after the action that may raise it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using Dravetix.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SkinAndAssetTests
    {
        /// <summary>
        /// Boots a fresh save that starts with 800 gold and returns its folder so the test can
        /// reboot into it later; the avatar test spends all 800 and the asset test leaves 100.
        /// </summary>
        static string RichPlayer()
        {
            var folder = GameRun.NewSaveFolder();
            GameRun.EditSave(folder, (player, inventory) => player.Gold = 800);
            GameRun.BootToMenu(folder);
            return folder;
        }

        /// <summary>
        /// Static, so it is shared by the tests of this class; Listen sets it back to null before a
        /// test relies on it.
        /// </summary>
        static InventoryResult? lastUnlock;

        static void Listen()
        {
            lastUnlock = null;
            ClientService.Instance.ReplyUnlockItemsEvent += result => lastUnlock = result;
        }

        static bool HintShown()
        {
            // Read before the Yes reply is sent, so the result reflects the state the action left.
            bool shown = GameObject.Find("MainMenuUI/MessageBoxes/HintMessageBox").activeSelf;
            MessageBoxManager.Instance.Reply(MessageBoxResult.Yes);
            return shown;
        }

        [Fact]
        public void EachPricedAvatarIsBoughtWithGoldEquippedAndStaysOwnedAfterARestart()
        {
            // The priced avatars are expected at list indices 1 and 2, after the default avatar at
            // 0.
            var priced = new[] { "Avatar2", "Avatar3" };
            GameRun.BootToMenu();
            Assert.True(GameRun.Press("MainMenuViewModel.EnterAvatarPanel"));
            // With the starting gold, each buy only raises the hint box and leaves the avatar not
            // unlocked.
            for (int i = 0; i < priced.Length; i++)
            {
                GameRun.Enter("AvatarViewModel.SelectedIndex", i + 1);
                Assert.True(GameRun.Press("AvatarViewModel.BuyAvatarCommand"));
                Assert.True(HintShown());
                Assert.False(BagManager.Instance.UnlockItemDictionary.ContainsKey(priced[i]));
            }

            // On a save with 800 gold both buys succeed and each equips its avatar; together they
            // use all 800.
            var folder = RichPlayer();
            for (int i = 0; i < priced.Length; i++)
            {
                GameRun.Enter("AvatarViewModel.SelectedIndex", i + 1);
                Assert.True(GameRun.Press("AvatarViewModel.BuyAvatarCommand"));
                Assert.True((bool)GameRun.Read("AvatarViewModel.IsBuyThisAvatar"));
                Assert.Equal(priced[i], PlayerCharacter.Instance.CurrentAvatar);
            }
            Assert.Equal(0, PlayerCharacter.Instance.Gold);

            Listen();
            // Unlocking an avatar that is already owned is refused with AlreadyBought.
            ClientService.Instance.ServerService.UnlockItems("Avatar2", ItemType.Avatar, 500);
            GameRun.Frames();
            Assert.Equal(InventoryResult.AlreadyBought, lastUnlock);

            // After a reboot from the same folder the last bought avatar is still equipped and
            // both remain unlocked.
            GameRun.BootToMenu(folder);
            Assert.Equal("Avatar3", ((AvatarItemModel)GameRun.Read("AvatarViewModel.CurrentEquiped")).AvatarItemID);
            Assert.All(priced, id => Assert.True(BagManager.Instance.UnlockItemDictionary[id].IsUnlock));
        }

        [Fact]
        public void SkinMenuListsTheOwnedAndThePricedAvatarsStillToBuy()
        {
            GameRun.BootToMenu();
            Assert.True(GameRun.Press("MainMenuViewModel.EnterAvatarPanel"));
            var view = GameObject.Find("MainMenuUI/AvatarList").GetComponent<CollectionViewBinder>().View;
            // Only the owned Avatar1 and the priced Avatar2 and Avatar3 are listed, in that order;
            // the timed and free avatars are absent on a fresh save.
            Assert.Equal(new[] { "Avatar1", "Avatar2", "Avatar3" }, view.Cast<AvatarItemModel>().Select(m => m.AvatarItemID));
        }

        [Fact]
        public void TimedAvatarIsWornWithItsTimeAcrossARestartAndUnequippedWhenItExpires()
        {
            var folder = GameRun.NewSaveFolder();
            GameRun.BootToMenu(folder);
            // The claimed reward is equipped at once.
            ClientService.Instance.ServerService.ClaimTermlyReward("Termly_Avatar5", ItemType.Avatar, 1);
            GameRun.Frames();
            Assert.Equal("Avatar5", PlayerCharacter.Instance.CurrentAvatar);

            GameRun.BootToMenu(folder);
            Assert.Equal("Avatar5", PlayerCharacter.Instance.CurrentAvatar);
            Assert.True((bool)GameRun.Read("AvatarViewModel.IsTimeLimit"));
            // The countdown shows under ten seconds left right after the reboot, so the time limit
            // carried across the restart.
            Assert.StartsWith("00:00:0", (string)GameRun.Read("AvatarViewModel.CountDown"));

            // Both a real 2.1 s wait and 1.2 s of engine time pass before the countdown reads
            // zero; the expiry itself shows only after further frames.
            Thread.Sleep(2100);
            EngineHost.RunFor(1.2f);
            Assert.Equal("00:00:00", GameRun.Read("AvatarViewModel.CountDown"));
            GameRun.Frames();
            // On expiry the termly item is OverTime, the time limit is cleared and the avatar
            // falls back to Avatar1.
            Assert.Equal(TermlyState.OverTime, BagManager.Instance.TermlyItems["Termly_Avatar5"].State);
            Assert.False((bool)GameRun.Read("AvatarViewModel.IsTimeLimit"));
            Assert.Equal("Avatar1", PlayerCharacter.Instance.CurrentAvatar);
        }

        [Fact]
        public void AssetTabsFilterByTypeAndEachPricedAssetIsBoughtAndKept()
        {
            // Each tab is paired with the single asset it shows on a fresh save; the default tab
            // shows Building1.
            var tabs = new[] { ("OnClickPlantToggle", "Plant1"), ("OnClickCarToggle", "Car1"), ("OnClickPeopleToggle", "Person1") };
            GameRun.BootToMenu();
            Assert.True(GameRun.Press("MainMenuViewModel.EnterAssetsPanel"));
            var view = GameObject.Find("MainMenuUI/GameAssetsList").GetComponent<CollectionViewBinder>().View;
            // ToArray takes a snapshot, so each call reflects the filter in force at that moment.
            IEnumerable<string> Shown() => view.Cast<GameAsstesItemModel>().Select(m => m.AssetItemID).ToArray();
            Assert.Equal(new[] { "Building1" }, Shown());
            foreach (var (tab, id) in tabs)
            {
                Assert.True(GameRun.Press("GameAssetsViewModel." + tab));
                Assert.Equal(new[] { id }, Shown());
                // Single requires exactly one shown asset per tab before it is selected.
                view.Cast<GameAsstesItemModel>().Single().SelectCommand.Execute();
                Assert.True(GameRun.Press("GameAssetsViewModel.UnlockAssets"));
                Assert.True(HintShown());
                Assert.False((bool)GameRun.Read("GameAssetsViewModel.IsAssetUnlock"));
            }

            // Buying the three assets from 800 gold leaves 100, so together they cost 700.
            var folder = RichPlayer();
            Assert.True(GameRun.Press("MainMenuViewModel.EnterAssetsPanel"));
            view = GameObject.Find("MainMenuUI/GameAssetsList").GetComponent<CollectionViewBinder>().View;
            foreach (var (tab, id) in tabs)
            {
                Assert.True(GameRun.Press("GameAssetsViewModel." + tab));
                view.Cast<GameAsstesItemModel>().Single().SelectCommand.Execute();
                Assert.True(GameRun.Press("GameAssetsViewModel.UnlockAssets"));
                Assert.True((bool)GameRun.Read("GameAssetsViewModel.IsAssetUnlock"));
            }
            Assert.Equal(100, PlayerCharacter.Instance.Gold);

            GameRun.BootToMenu(folder);
            // After a reboot each bought asset is marked unlocked in the view model's list.
            var assets = ((ObservableList<GameAsstesItemModel>)GameRun.Read("GameAssetsViewModel.GameAssetsList")).ToDictionary(m => m.AssetItemID);
            Assert.All(tabs, tab => Assert.True(assets[tab.Item2].IsUnlock));
        }

        [Fact]
        public void UnlockRefusesShortGoldAndUnknownItemsOrTypesAndPassesNoneWithoutCost()
        {
            GameRun.BootToMenu();
            Listen();
            var server = ClientService.Instance.ServerService;
            var unlocked = BagManager.Instance.UnlockItemDictionary;
            // Sends the request, steps frames so the reply arrives, and returns what Listen
            // captured; if no reply arrives, the previous one is returned.
            InventoryResult? Unlock(string id, ItemType type)
            {
                server.UnlockItems(id, type, 1);
                GameRun.Frames();
                return lastUnlock;
            }

            // Car1 costs more than the starting gold, so it is refused and not added.
            Assert.Equal(InventoryResult.NotEnoughGold, Unlock("Car1", ItemType.Car));
            Assert.False(unlocked.ContainsKey("Car1"));
            // Avatar4 replies Success, yet it is not added to the unlocked items.
            Assert.Equal(InventoryResult.Success, Unlock("Avatar4", ItemType.Avatar));
            Assert.False(unlocked.ContainsKey("Avatar4"));
            // An ID that exists under another type gives InvalidItemID, and Currency is refused as
            // an item type.
            Assert.Equal(InventoryResult.InvalidItemID, Unlock("Car1", ItemType.Avatar));
            Assert.Equal(InventoryResult.InvalidItemType, Unlock("Car1", ItemType.Currency));
            // Gold stays at 0 after all four calls.
            Assert.Equal(0, PlayerCharacter.Instance.Gold);
        }

        [Fact]
        public void TimedRewardIsClaimedOncePerDayAndOnlyForAKnownReward()
        {
            GameRun.BootToMenu();
            InventoryResult? reply = null;
            ClientService.Instance.ReplyClaimTermlyRewardEvent += result => reply = result;
            var server = ClientService.Instance.ServerService;
            server.ClaimTermlyReward("Termly_Avatar5", ItemType.Avatar, 1);
            GameRun.Frames();
            Assert.Equal(InventoryResult.Success, reply);
            // A repeat claim of the same reward is refused with InvalidItemID, the same result as
            // an unknown reward name.
            server.ClaimTermlyReward("Termly_Avatar5", ItemType.Avatar, 1);
            GameRun.Frames();
            Assert.Equal(InventoryResult.InvalidItemID, reply);
            server.ClaimTermlyReward("NoSuchReward", ItemType.Avatar, 1);
            GameRun.Frames();
            Assert.Equal(InventoryResult.InvalidItemID, reply);
        }
    }
}
