using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SkinAndAssetTests
    {
        static string RichPlayer()
        {
            var folder = GameRun.NewSaveFolder();
            GameRun.EditSave(folder, (player, inventory) => player.Gold = 600);
            GameRun.BootToMenu(folder);
            return folder;
        }

        static InventoryResult? lastUnlock;

        static void Listen()
        {
            lastUnlock = null;
            ClientService.Instance.ReplyUnlockItemsEvent += result => lastUnlock = result;
        }

        [Fact]
        public void AvatarIsBoughtWithGoldEquippedAndStaysEquippedAfterARestart()
        {
            GameRun.BootToMenu();
            Assert.True(GameRun.Press("MainMenuViewModel.EnterAvatarPanel"));
            GameRun.Enter("AvatarViewModel.SelectedIndex", 1);
            Assert.Equal("金色漩涡", GameRun.Read("AvatarViewModel.AvatarName"));
            Assert.True(GameRun.Press("AvatarViewModel.BuyAvatarCommand"));
            Assert.True(GameObject.Find("MainMenuUI/MessageBoxes/HintMessageBox").activeSelf);
            Assert.False(BagManager.Instance.UnlockItemDictionary.ContainsKey("Avatar2"));

            var folder = RichPlayer();
            GameRun.Enter("AvatarViewModel.SelectedIndex", 1);
            Assert.True(GameRun.Press("AvatarViewModel.BuyAvatarCommand"));
            Assert.Equal(100, PlayerCharacter.Instance.Gold);
            Assert.True((bool)GameRun.Read("AvatarViewModel.IsBuyThisAvatar"));
            Assert.Equal("Avatar2", PlayerCharacter.Instance.CurrentAvatar);

            Listen();
            ClientService.Instance.ServerService.UnlockItems("Avatar2", ItemType.Avatar, 500);
            GameRun.Frames();
            Assert.Equal(InventoryResult.AlreadyBought, lastUnlock);
            Assert.Equal(100, PlayerCharacter.Instance.Gold);

            GameRun.BootToMenu(folder);
            Assert.Equal("Avatar2", ((AvatarItemModel)GameRun.Read("AvatarViewModel.CurrentEquiped")).AvatarItemID);
        }

        [Fact]
        public void TimedAvatarIsClaimedShownWithItsTimeAndUnequippedWhenItExpires()
        {
            GameRun.BootToMenu();
            ClientService.Instance.ServerService.ClaimTermlyReward("Termly_Avatar5", ItemType.Avatar, 1);
            GameRun.Frames();
            Assert.Equal("Avatar5", PlayerCharacter.Instance.CurrentAvatar);
            Assert.True((bool)GameRun.Read("AvatarViewModel.IsTimeLimit"));
            Assert.StartsWith("00:00:0", (string)GameRun.Read("AvatarViewModel.CountDown"));

            Thread.Sleep(2100);
            EngineHost.RunFor(1.2f);
            Assert.Equal("00:00:00", GameRun.Read("AvatarViewModel.CountDown"));
            GameRun.Frames();
            Assert.Equal(TermlyState.OverTime, BagManager.Instance.TermlyItems["Termly_Avatar5"].State);
            Assert.False((bool)GameRun.Read("AvatarViewModel.IsTimeLimit"));
            Assert.Equal("Avatar1", PlayerCharacter.Instance.CurrentAvatar);
        }

        [Fact]
        public void AssetTabsFilterByTypeAndAnUnlockedAssetIsKept()
        {
            var folder = RichPlayer();
            Assert.True(GameRun.Press("MainMenuViewModel.EnterAssetsPanel"));
            var view = GameObject.Find("MainMenuUI/GameAssetsList").GetComponent<CollectionViewBinder>().View;
            IEnumerable<string> Shown() => view.Cast<GameAsstesItemModel>().Select(m => m.AssetItemID).ToArray();
            Assert.Equal(new[] { "Building1" }, Shown());
            Assert.True(GameRun.Press("GameAssetsViewModel.OnClickPlantToggle"));
            Assert.Equal(new[] { "Plant1" }, Shown());
            Assert.True(GameRun.Press("GameAssetsViewModel.OnClickCarToggle"));
            Assert.Equal(new[] { "Car1" }, Shown());

            view.Cast<GameAsstesItemModel>().Single().SelectCommand.Execute();
            Assert.True(GameRun.Press("GameAssetsViewModel.UnlockAssets"));
            Assert.Equal(400, PlayerCharacter.Instance.Gold);
            Assert.True((bool)GameRun.Read("GameAssetsViewModel.IsAssetUnlock"));

            GameRun.BootToMenu(folder);
            Assert.True(BagManager.Instance.UnlockItemDictionary["Car1"].IsUnlock);
            var car = ((ObservableList<GameAsstesItemModel>)GameRun.Read("GameAssetsViewModel.GameAssetsList")).Single(m => m.AssetItemID == "Car1");
            Assert.True(car.IsUnlock);
        }

        [Fact]
        public void UnlockChargesCurrencyCountsAdViewsAndPassesOtherTypesWithoutCost()
        {
            RichPlayer();
            Listen();
            var server = ClientService.Instance.ServerService;
            var unlocked = BagManager.Instance.UnlockItemDictionary;
            InventoryResult? Unlock(string id, ItemType type)
            {
                server.UnlockItems(id, type, 1);
                GameRun.Frames();
                return lastUnlock;
            }

            Assert.Equal(InventoryResult.Success, Unlock("Avatar2", ItemType.Avatar));
            Assert.Equal(100, PlayerCharacter.Instance.Gold);
            Assert.Equal(InventoryResult.NotEnoughGold, Unlock("Car1", ItemType.Car));
            Assert.False(unlocked.ContainsKey("Car1"));

            Assert.Equal(InventoryResult.Success, Unlock("Avatar3", ItemType.Avatar));
            Assert.Equal(2, unlocked["Avatar3"].UnlockRemainTimes);
            Unlock("Avatar3", ItemType.Avatar);
            Assert.False(unlocked["Avatar3"].IsUnlock);
            Unlock("Avatar3", ItemType.Avatar);
            Assert.True(unlocked["Avatar3"].IsUnlock);
            Assert.Equal(InventoryResult.AlreadyBought, Unlock("Avatar3", ItemType.Avatar));

            Assert.Equal(InventoryResult.Success, Unlock("Avatar4", ItemType.Avatar));
            Assert.False(unlocked.ContainsKey("Avatar4"));
            Assert.Equal(InventoryResult.InvalidItemID, Unlock("Car1", ItemType.Avatar));
            Assert.Equal(InventoryResult.InvalidItemType, Unlock("Car1", ItemType.Currency));
            Assert.Equal(100, PlayerCharacter.Instance.Gold);
        }

        [Fact]
        public void UnlockCountStartsFromTheGivenTimesAndOnlyExactlyZeroUnlocks()
        {
            var inventory = new Inventory();
            var item = inventory.AddUnlockItem("A", 2);
            Assert.False(item.IsUnlock);
            inventory.AddUnlockItem("A", 9);
            Assert.True(item.IsUnlock && item.IsNew);
            Assert.Equal(0, item.UnlockRemainTimes);
            Assert.False(inventory.AddUnlockItem("B", 0).IsUnlock);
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
            server.ClaimTermlyReward("Termly_Avatar5", ItemType.Avatar, 1);
            GameRun.Frames();
            Assert.Equal(InventoryResult.InvalidItemID, reply);
            server.ClaimTermlyReward("NoSuchReward", ItemType.Avatar, 1);
            GameRun.Frames();
            Assert.Equal(InventoryResult.InvalidItemID, reply);
        }
    }
}
