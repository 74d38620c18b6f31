/*
 * Runs the game server in-process. Each request method checks a client request against the design
 * tables in gameData, changes the player, inventory and state records, writes them through the
 * database and pushes fresh copies to the client. It then answers through a clientService reply
 * event that carries a result code. Init has to run before any request, because it loads those
 * records and the game data and attaches the session and purchase handlers. Login and logout
 * events switch Mode between Offline and Online. The three settlement methods turn reward
 * experience into a level and the remaining experience within that level.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using UnityEngine;

using Dravetix.Platform;

using Object = UnityEngine.Object;

namespace Dravetix.ColorRoad
{
	/// <summary>
	/// Results are never returned. Every outcome, failures included, reaches the caller as a
	/// clientService reply event, so a caller has to listen for the matching Reply event.
	/// </summary>
	public class LocalServerService : IServerService
	{
		private static readonly ILogger logger = new UnityLogger(typeof(LocalServerService));

		/// <summary>
		/// The empty static constructor keeps this holder from being marked beforefieldinit, so the
		/// shared instance is created lazily on the first read of Instance.
		/// </summary>
		private class Nested
		{
			static Nested()
			{
			}

			/// <summary>
			/// The public constructor still allows other instances, and those share no records with
			/// this one.
			/// </summary>
			internal static readonly LocalServerService instance = new LocalServerService();
		}

		public enum NetworkMode
		{
			Offline,
			Online
		}

		public LocalServerService()
		{
		}

		/// <summary>
		/// Holds the default Offline until the first LoggedIn event.
		/// </summary>
		NetworkMode networkMode;
		public NetworkMode Mode { get { return networkMode; } }
		public event Action NetworkModeChanged;

		private string ladderTournamentToken = null;

		/// <summary>
		/// These three records are assigned only in Init, so any request made before Init throws a
		/// NullReferenceException.
		/// </summary>
		Player player;
		Inventory inventory;
		State state;

		/// <summary>
		/// Replaced with new empty objects on every login, before MessageCreated is raised.
		/// </summary>
		GameStateMessage gameStateMessage;
		public GameStateMessage GameStateMessage { get { return gameStateMessage; } }

		AccountMessage accountMessage;
		public AccountMessage AccountMessage { get { return accountMessage; } }

		public event Action MessageCreated;
		internal ClientService clientService;
		internal IServerNetworkService remoteServerService;

		internal ObjectiveManager objectiveManager;

		TimeService timeService;
		DatabaseService database;

		/// <summary>
		/// Game design data.
		/// </summary>
		GameDataSet gameData;

		System.Random random;

		private int startedStoryLevelID = 0;

		private bool storyLevelStarted = false;

		private bool endlessLevelStarted = false;

		private LadderTournamentGroup? lastLadderGroup = null;

		#region Game session data.

		/// <summary>
		/// The time at which the current endless level started.
		/// </summary>
		DateTime startEndlessLevelTime;

		/// <summary>
		/// The elapsed time of the last endless level played by the player.
		/// </summary>
		TimeSpan endlessLevelElapseTime = TimeSpan.Zero;

		#endregion

		#region IAP
		/// <summary>
		/// Products are registered before spm.Init() runs, and the handlers are attached
		/// afterwards. The handlers use +=, so calling Init twice makes each purchase callback run
		/// twice.
		/// </summary>
		private void InitIAP()
		{
			ServiceProviderManager spm = ServiceProviderManager.Instance;

			// Add product list.
			foreach (var product in gameData.productDataDictionary.Values)
			{
				spm.Products.AddProductData(product);
			}

			spm.Init();
			spm.PurchaseSucceeded += OnPurchaseSucceeded;
			spm.PurchaseFailed += OnPurchaseFailed;
			spm.RestoreProductItem += OnRestoreProductItem;
		}

		private void OnRestoreProductItem(PurchaseArgs product)
		{
			var productConfig = gameData.GetProductData(product.productID);
			switch (productConfig.itemRef.category)
			{
				
			}
		}

		private void OnPurchaseFailed(PurchaseArgs product, string error)
		{
			var productConfig = gameData.GetProductData(product.productID);
			switch (productConfig.itemRef.category)
			{

			}
		}

		private void OnPurchaseSucceeded(PurchaseArgs product)
		{
			var productConfig = gameData.GetProductData(product.productID);
			switch (productConfig.itemRef.category)
			{

			}
		}

		/// <summary>
		/// Returns at once. The outcome arrives later through the PurchaseSucceeded or
		/// PurchaseFailed handlers attached in InitIAP.
		/// </summary>
		private void PurchaseProductItem(string productID)
		{
			var arg = new PurchaseArgs();
			arg.productID = productID;
			ServiceProviderManager.Instance.Purchase(arg);
		}
		#endregion

		/// <summary>
		/// Check the currency amount whether a negative valve. If is that, return 0.
		/// </summary>
		private int CheckCurrencyAmount(int amount)
		{
			// The warning gives callers one place where bad input shows up. For example, -5 is
			// logged and becomes 0, so AddGold and SpendGold never move the balance the wrong way.
			if (amount < 0)
			{
				logger.Warn("Value is negative");
			}

			return Math.Max(amount, 0);
		}

		public void AddGold(int amount)
		{
			int number = CheckCurrencyAmount(amount);
			player.Gold += number;
		}

		/// <summary>
		/// The balance is not checked here. The unlock path calls CanAfford first, but a direct
		/// call for more than the balance leaves Gold negative.
		/// </summary>
		public void SpendGold(int amount)
		{
			int number = CheckCurrencyAmount(amount);
			player.Gold -= number;
		}

		/// <summary>
		/// Only Gold is deducted. A CNY amount changes nothing in this class, and any other
		/// currency is only logged.
		/// </summary>
		public void Spend(CurrencyType currency, int amount)
		{
			switch (currency)
			{
				case CurrencyType.Gold:
					SpendGold(amount);
					break;
				case CurrencyType.CNY:
					break;
				default:
					logger.Error("Invalid currency type {0}", currency);
					break;
			}
		}

		/// <summary>
		/// The comparison is inclusive, so a balance of 100 can afford a price of 100. CNY always
		/// passes, and an unknown currency always fails.
		/// </summary>
		public bool CanAfford(CurrencyType currency, int price)
		{
			switch (currency)
			{
				case CurrencyType.Gold:
					return player.Gold >= price;
				case CurrencyType.CNY:
					return true;
				default:
					logger.Error("Invalid currency type {0}", currency);
					return false;
			}
		}

		/// <summary>
		/// A rank with no reward entry replies InvalidID. If the player's current level is missing
		/// from the level table, the reply is Faild. Both checks happen before any field changes,
		/// so a failed call leaves the player untouched.
		/// </summary>
		public void GameOverSettlement(int rank)
		{
			var rewardDataDic = gameData.gameRewardDataDictionary;
			GameRewardData gameRewardData = null;
			if (!rewardDataDic.TryGetValue(rank, out gameRewardData))
			{
				clientService.RaiseReplyGameOverSettlementEvent(SettlementResult.InvalidID);
				return;
			}

			var playerLevelDataDic = gameData.playerLevelDataDictionary;
			PlayerLevelData playerLevelData = null;
			if (!playerLevelDataDic.TryGetValue(player.Level, out playerLevelData))
			{
				clientService.RaiseReplyGameOverSettlementEvent(SettlementResult.Faild);
				return;
			}

			player.TotalExp += gameRewardData.ExperienceReward;

			// The loop walks the level table, subtracting each level's requirement until the
			// remainder is smaller than the next one. With {1:100, 2:200} and TotalExp 250, it
			// subtracts 100 at level 1, leaving 150, then stops at level 2 with CurrentLevelExp
			// 150. This relies on the dictionary yielding levels in ascending order.
			var levelExp = player.TotalExp;
			var level = 0;
			foreach (var data in playerLevelDataDic)
			{
				level = data.Key;
				if(levelExp < data.Value.Experience)
				{
					break;
				}

				levelExp -= data.Value.Experience;
			}

			player.Level = level;
			player.CurrentLevelExp = levelExp;

			player.Gold += gameRewardData.CurrencyReward;
			// The record is saved before it is pushed, so the client receives what was stored. The
			// Success reply comes last, after the updated player has been sent.
			SavePlayer();
			SyncPlayer();

			clientService.RaiseReplyGameOverSettlementEvent(SettlementResult.Success);
		}

		/// <summary>
		/// The loop takes the first reward entry whose ItemID equals progressID, and progressID is
		/// echoed back in both replies. No entry exists for the player's current level here, so an
		/// empty level table gives level 0 with all experience left over.
		/// </summary>
		public void SoloGameOverSettlement(int progressID)
		{
			var rewardList = gameData.soloRewardDataList;
			SoloRewardData gameRewardData = null;
			foreach (var reward in rewardList)
			{
				if(reward.ItemID == progressID)
				{
					gameRewardData = reward;
					break;
				}
			}
			
			if(gameRewardData == null)
			{
				clientService.RaiseReplySoloGameOverSettlementEvent(SettlementResult.InvalidID, progressID);
				return;
			}

			var playerLevelDataDic = gameData.playerLevelDataDictionary;
			player.TotalExp += gameRewardData.ExperienceReward;
			var levelExp = player.TotalExp;
			var level = 0;
			foreach (var data in playerLevelDataDic)
			{
				level = data.Key;
				if (levelExp < data.Value.Experience)
				{
					break;
				}
		
				levelExp -= data.Value.Experience;
			}
		
			player.Level = level;
			player.CurrentLevelExp = levelExp;
		
			player.Gold += gameRewardData.CurrencyReward;
			SavePlayer();
			SyncPlayer();

			clientService.RaiseReplySoloGameOverSettlementEvent(SettlementResult.Success, progressID);
		}

		/// <summary>
		/// The rankID key looks up the reward in royaleRewardDataDictionary. Experience and gold
		/// are then folded in the same way as in the other settlement methods.
		/// </summary>
		public void BattleRoyaleStatistic(int rankID)
		{
			var rewardDataDic = gameData.royaleRewardDataDictionary;
			GameRewardData gameRewardData = null;
			if (!rewardDataDic.TryGetValue(rankID, out gameRewardData))
			{
				clientService.RaiseReplyBattleRoyaleStatisticEvent(SettlementResult.InvalidID, rankID);
				return;
			}

			var playerLevelDataDic = gameData.playerLevelDataDictionary;
			player.TotalExp += gameRewardData.ExperienceReward;
			var levelExp = player.TotalExp;
			var level = 0;
			foreach (var data in playerLevelDataDic)
			{
				level = data.Key;
				if (levelExp < data.Value.Experience)
				{
					break;
				}

				levelExp -= data.Value.Experience;
			}

			player.Level = level;
			player.CurrentLevelExp = levelExp;

			player.Gold += gameRewardData.CurrencyReward;
			SavePlayer();
			SyncPlayer();

			clientService.RaiseReplyBattleRoyaleStatisticEvent(SettlementResult.Success, rankID);
		}

		/// <summary>
		/// Items already unlocked reply AlreadyBought before any cost is checked, so a repeated
		/// request never charges twice; an item still counting its ad views takes the next one.
		/// count is not used.
		/// </summary>
		public void UnlockItems(string itemID, ItemType itemType, int count)
		{
			if (string.IsNullOrEmpty(itemID))
			{
				clientService.RaiseReplyUnlockItemsEvent(InventoryResult.InvalidItemID);
				return;
			}

			// An entry that exists but is not yet unlocked falls through to the cost path.
			if (inventory.UnlockItems.ContainsKey(itemID) && inventory.UnlockItems[itemID].IsUnlock)
			{
				clientService.RaiseReplyUnlockItemsEvent(InventoryResult.AlreadyBought);
				return;
			}

			// Avatars are looked up in the avatar table, and every other unlockable type in the
			// assets table. GameScene skips both checking and spending, so it goes straight to
			// saving and the Success reply.
			switch (itemType)
			{
				case ItemType.Avatar:
					var refData = gameData.GetAvatarData(itemID);
					if (refData == null)
					{
						clientService.RaiseReplyUnlockItemsEvent(InventoryResult.InvalidItemID);
						return;
					}
					// VerifyUnlock raises its own failure reply, so the caller only returns.
					// Because every check runs before SpendUnlockCost, nothing is charged unless
					// every check has passed.
					if (!VerifyUnlock(refData.UnlockItemID, refData.UnlockType)) { return; }
					SpendUnlockCost(refData.UnlockItemID, refData.UnlockType, itemID);
					break;
				case ItemType.SceneAssets:
					var assetData = gameData.GetAssetsData(itemID);
					if (assetData == null)
					{
						clientService.RaiseReplyUnlockItemsEvent(InventoryResult.InvalidItemID);
						return;
					}
					if (!VerifyUnlock(assetData.UnlockItemID, assetData.UnlockType)) { return; }
					SpendUnlockCost(assetData.UnlockItemID, assetData.UnlockType, itemID);
					break;
				case ItemType.GameScene:
					break;
				case ItemType.Building:
					var data1 = gameData.GetAssetsData(itemID);
					if (data1 == null)
					{
						clientService.RaiseReplyUnlockItemsEvent(InventoryResult.InvalidItemID);
						return;
					}
					if (!VerifyUnlock(data1.UnlockItemID, data1.UnlockType)) { return; }
					SpendUnlockCost(data1.UnlockItemID, data1.UnlockType, itemID);
					break;
				case ItemType.Car:
					var data2 = gameData.GetAssetsData(itemID);
					if (data2 == null)
					{
						clientService.RaiseReplyUnlockItemsEvent(InventoryResult.InvalidItemID);
						return;
					}
					if (!VerifyUnlock(data2.UnlockItemID, data2.UnlockType)) { return; }
					SpendUnlockCost(data2.UnlockItemID, data2.UnlockType, itemID);
					break;
				case ItemType.Equipment:
					var data3 = gameData.GetAssetsData(itemID);
					if (data3 == null)
					{
						clientService.RaiseReplyUnlockItemsEvent(InventoryResult.InvalidItemID);
						return;
					}
					if (!VerifyUnlock(data3.UnlockItemID, data3.UnlockType)) { return; }
					SpendUnlockCost(data3.UnlockItemID, data3.UnlockType, itemID);
					break;
				case ItemType.Person:
					var data4 = gameData.GetAssetsData(itemID);
					if (data4 == null)
					{
						clientService.RaiseReplyUnlockItemsEvent(InventoryResult.InvalidItemID);
						return;
					}
					if (!VerifyUnlock(data4.UnlockItemID, data4.UnlockType)) { return; }
					SpendUnlockCost(data4.UnlockItemID, data4.UnlockType, itemID);
					break;
				default:
					clientService.RaiseReplyUnlockItemsEvent(InventoryResult.InvalidItemType);
					return;
			}

			// Both records are saved, because spending can change the player's gold and unlocking
			// changes the inventory.
			SavePlayer();
			SaveInventory();

			SyncPlayer();
			SyncInventory();

			clientService.RaiseReplyUnlockItemsEvent(InventoryResult.Success);
		}

		public void SelectPlayerAvatar(string itemID)
		{
			if(string.IsNullOrEmpty(itemID))
			{
				clientService.RaiseReplySelectPlayerAvatarEvent(SelectionResult.InvalidID);
				return;
			}

			var avatarData = gameData.GetAvatarData(itemID);
			if (avatarData == null)
			{
				clientService.RaiseReplySelectPlayerAvatarEvent(SelectionResult.InvalidID);
				return;
			}

			bool isPurchase = false;
			// The loop accepts a termly item whose State is anything but OverTime. That State is
			// only as fresh as the last VerifyTermlyData call, so an item whose time has run out
			// but is not yet marked still counts.
			foreach (var item in inventory.TermlyItems)
			{
				if(item.Value.RefID == itemID && item.Value.State != TermlyState.OverTime)
				{
					isPurchase = true;
				}
			}

			// The check tests only the key, not IsUnlock, so an avatar that is still collecting ad
			// views also counts as owned.
			if(!isPurchase && inventory.UnlockItems.ContainsKey(itemID))
			{
				isPurchase = true;
			}

			if (!isPurchase)
			{
				clientService.RaiseReplySelectPlayerAvatarEvent(SelectionResult.InvalidID);
				return;
			}

			player.CurrentAvatar = itemID;
			SavePlayer();
			SyncPlayer();

			clientService.RaiseReplySelectPlayerAvatarEvent(SelectionResult.Success);
		}

		/// <summary>
		/// At most one claim per calendar day, as judged by TimeUtility.IsSameDay on the last
		/// sign-in time.
		/// </summary>
		public void ClaimDailyReward()
		{
			DateTime timeNow = TimeUtility.Now();
			if (TimeUtility.IsSameDay(player.LastSignInTime, timeNow))
			{
				clientService.RaiseReplyClaimDailyRewardEvent(DailyRewardResult.AlreadyClaimed, null);
				return;
			}

			// This read happens before any gold is added, so it holds the starting balance.
			long goldBeforeClaim = player.Gold;

			// maxCount is the highest day number in the table. With days 1 to 7 and SignInDays at
			// 7, signInDays becomes 8, which is more than 7, so every later claim replies
			// AlreadyClaimed. A missing day in the middle of the table gives the same reply.
			var signInDays = player.SignInDays + 1;
			int maxCount = 0;
			foreach (var day in gameData.dailyRewardDictionary)
			{
				if (day.Key > maxCount)
				{
					maxCount = day.Key;
				}
			}

			if (signInDays > maxCount)
			{
				clientService.RaiseReplyClaimDailyRewardEvent(DailyRewardResult.AlreadyClaimed, null);
				return;
			}

			var dailyReward = gameData.GetDailyRewardData(signInDays);
			if (dailyReward == null)
			{
				clientService.RaiseReplyClaimDailyRewardEvent(DailyRewardResult.AlreadyClaimed, null);
				return;
			}

			foreach (var item in dailyReward.Rewards)
			{
				// Reward item types other than Currency and Avatar are skipped.
				switch (item.ItemType)
				{
					case ItemType.Currency:
						AddGold(item.Amount);
						break;
					// If the player already owns the avatar, the method returns here. Gold added
					// earlier in this loop is taken back, and the sign-in day does not advance.
					case ItemType.Avatar:

						if(!inventory.UnlockItems.ContainsKey(item.ItemID))
						{
							UnlockItem unlockItem = new UnlockItem
							{
								ItemID = item.ItemID,
								IsNew = true,
								IsUnlock = true,
								UnlockRemainTimes = 0
							};
							inventory.UnlockItems.Add(item.ItemID, unlockItem);
						}
						else
						{
							player.Gold = goldBeforeClaim;
							clientService.RaiseReplyClaimDailyRewardEvent(DailyRewardResult.AlreadyGainedAvatar, null);
							return;
						}

						break;
				}
			}

			// The day counter and timestamp move forward only after every reward item has been
			// granted.
			player.LastSignInTime = timeNow;
			player.SignInDays = signInDays;
			state.AddDailyRewardItem(signInDays, DailyRewardState.AlreadyClaimed);

			SaveState();
			SavePlayer();
			SaveInventory();

			SyncState();
			SyncPlayer();
			SyncInventory();

			// The reply carries the configured reward list for that day.
			RewardReplyMessage message = new RewardReplyMessage()
			{
				Rewards = dailyReward.Rewards
			};
			clientService.RaiseReplyClaimDailyRewardEvent(DailyRewardResult.Success, message);
		}

		/// <summary>
		/// itemID is a key into the termly reward table. The reward is refused when the item it
		/// refers to is already in UnlockItems. A second claim on the same day replies
		/// InvalidItemID rather than a separate code.
		/// </summary>
		public void ClaimTermlyReward(string itemID, ItemType itemType, int count)
		{
			if (string.IsNullOrEmpty(itemID))
			{
				clientService.RaiseReplyClaimTermlyRewardEvent(InventoryResult.InvalidItemID);
				return;
			}

			var termlyData = gameData.GetTermlyRewardData(itemID);
			if (termlyData == null)
			{
				clientService.RaiseReplyClaimTermlyRewardEvent(InventoryResult.InvalidItemID);
				return;
			}

			if(inventory.UnlockItems.ContainsKey(termlyData.ItemRef.ItemID))
			{
				clientService.RaiseReplyClaimTermlyRewardEvent(InventoryResult.AlreadyBought);
				return;
			}

			DateTime timeNow = TimeUtility.Now();
			if(TimeUtility.IsSameDay(player.LastTermlyRewardTime, timeNow))
			{
				clientService.RaiseReplyClaimTermlyRewardEvent(InventoryResult.InvalidItemID);
				return;
			}

			TermlyItem termlyItem = null;
			// The expiry is counted from now. Renewing an existing entry resets it instead of
			// adding to the time left. With a one-day term, a claim made while half a day remains
			// still ends one day from now.
			var time = timeNow + termlyData.TermlyTime;
			if (inventory.TermlyItems.TryGetValue(itemID, out termlyItem))
			{
				termlyItem.UnlockTime = time;
				termlyItem.State = TermlyState.OnTime;
			}
			else
			{
				termlyItem = new TermlyItem();
				termlyItem.ItemID = itemID;
				termlyItem.RefID = termlyData.ItemRef.ItemID;
				termlyItem.State = TermlyState.New;
				termlyItem.UnlockTime = time;
				inventory.TermlyItems.Add(itemID, termlyItem);
			}

			player.LastTermlyRewardTime = timeNow;

			SaveInventory();
			SavePlayer();

			SyncInventory();
			SyncPlayer();

			clientService.RaiseReplyClaimTermlyRewardEvent(InventoryResult.Success);
		}

		/// <summary>
		/// Expired items are marked, then the inventory is saved and pushed even if nothing
		/// changed.
		/// </summary>
		public void RefreshTermlyState()
		{
			VerifyTermlyData();

			SaveInventory();
			SyncInventory();
		}

		public void RefreshDailyFirstGameState()
		{
			// The player is saved only when the flag was set, so repeated calls do nothing.
			if(!player.DailyFirstGame)
			{
				return;
			}

			player.DailyFirstGame = false;
			SavePlayer();
			SyncPlayer();
		}
		
		public void RandomVirtualHead()
		{
            List<int> headIndex = new List<int>();
			VirtualHeadData headData = new VirtualHeadData();

			foreach (var item in player.VirtualHeadIcons.headIconsIndex)
			{
				// Any stored index above 199 discards the whole list, so a fresh set is drawn
				// below.
				if (item > 199)
				{
					player.VirtualHeadIcons.headIconsIndex.Clear();
					break;
				}
			}

			var currentIndexCount = player.VirtualHeadIcons.headIconsIndex.Count;
			// When the list already holds VirtualHeadCount entries, it is returned without saving
			// or pushing.
			if(currentIndexCount == Config.VirtualHeadCount)
			{
				clientService.RaiseReplyRandomVirtualHeadEvent(InventoryResult.Success, player.VirtualHeadIcons);
				return;
			}
			else if (currentIndexCount > Config.VirtualHeadCount)
			{
				// Removes the surplus so that Count equals VirtualHeadCount. headIndex stays empty
				// here, so the AddRange below adds nothing.
				player.VirtualHeadIcons.headIconsIndex.RemoveRange(3, currentIndexCount - Config.VirtualHeadCount);
			}
			else
			{
				// Fewer than four entries are drawn anew: four fresh indices replace them.
				player.VirtualHeadIcons.headIconsIndex.Clear();
				RandomVirtualIndex(Config.VirtualHeadCount, Config.VirtualHeadContainerCount, ref headIndex);
			}

			// headIndex is filled only in the branch that draws fresh indices.
			player.VirtualHeadIcons.headIconsIndex.AddRange(headIndex);

			SavePlayer();
			SyncPlayer();
			clientService.RaiseReplyRandomVirtualHeadEvent(InventoryResult.Success, player.VirtualHeadIcons);
		}
		#region Inner API
		/// <summary>
		/// Replays every claimed day from 1 to SignInDays and grants any avatar reward that is
		/// missing from the inventory. Avatars are added with IsNew left at its default. When
		/// SignInDays is above zero, the inventory is saved and pushed even if nothing was added.
		/// </summary>
		private void VerifyDailyReward()
		{
			if (player.SignInDays == 0)
			{
				return;
			}

			for (int i = 1; i <= player.SignInDays; i++)
			{
				var reward = gameData.GetDailyRewardData(i);
				if (reward == null)
				{
					continue;
				}

				if (reward.Type != DailyRewardType.Avatar)
				{
					continue;
				}

				foreach (var item in reward.Rewards)
				{
					if (item.ItemType != ItemType.Avatar)
					{
						continue;
					}

					if (inventory.UnlockItems.ContainsKey(item.ItemID))
					{
						continue;
					}

					UnlockItem unlockItem = new UnlockItem
					{
						ItemID = item.ItemID,
						IsUnlock = true,
						UnlockRemainTimes = 0
					};
					inventory.UnlockItems.Add(item.ItemID, unlockItem);
				}
			}

			SaveInventory();
			SyncInventory();
		}

		/// <summary>
		/// The loop draws distinct indices from 0 up to but not including maxContainer, using
		/// UnityEngine.Random. It stops after 100 draws, so if maxContainer is below count, or many
		/// draws collide, the list ends up shorter than count.
		/// </summary>
		private void RandomVirtualIndex(int count, int maxContainer, ref List<int> container)
		{
			if(count == 0)
			{
				return;
			}

			var loopCount = 100;
			while (loopCount > 0)
			{
				loopCount--;
				if (container.Count >= count)
				{
					break;
				}

				var index = UnityEngine.Random.Range(0, maxContainer);
				if (container.Contains(index))
				{
					continue;
				}
				container.Add(index);
			}
		}

		/// <summary>
		/// The comparison is strict, so an item is still valid at exactly its UnlockTime. Entries
		/// are only marked, never removed, and nothing is saved here; callers save.
		/// </summary>
		private void VerifyTermlyData()
		{
			DateTime timeNow = TimeUtility.Now();

			foreach (var item in inventory.TermlyItems)
			{
				if(timeNow > item.Value.UnlockTime)
				{
					item.Value.State = TermlyState.OverTime;
				}
			}
		}

		/// <summary>
		/// Returns false after raising the failure reply itself. Currency unlocks need existing
		/// data and an affordable price. Ad unlocks only need their data to exist. Any other unlock
		/// type passes.
		/// </summary>
		private bool VerifyUnlock(string unlockID, UnlockType unlockType)
		{
			switch (unlockType)
			{
				case UnlockType.Currency:
					var currencyUnlockData = gameData.GetCurrencyUnlockData(unlockID);
					if (currencyUnlockData == null)
					{
						clientService.RaiseReplyUnlockItemsEvent(InventoryResult.InvalidItemID);
						return false;
					}

					if (!CanAfford(currencyUnlockData.CurrencyType, currencyUnlockData.count))
					{
						clientService.RaiseReplyUnlockItemsEvent(InventoryResult.NotEnoughGold);
						return false;
					}
					break;
				case UnlockType.Ad:
					var adUnlockData = gameData.GetAdUnlockData(unlockID);
					if (adUnlockData == null)
					{
						clientService.RaiseReplyUnlockItemsEvent(InventoryResult.InvalidItemID);
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Fetches the same data that VerifyUnlock has just checked, so these lookups rely on that
		/// check having run first. Currency unlocks spend and record a count of 1. Ad unlocks
		/// record the configured times.
		/// </summary>
		private void SpendUnlockCost(string unlockID, UnlockType unlockType, string itemID)
		{
			switch (unlockType)
			{
				case UnlockType.Currency:
					var currencyUnlockData = gameData.GetCurrencyUnlockData(unlockID);
					Spend(currencyUnlockData.CurrencyType, currencyUnlockData.count);
					inventory.AddUnlockItem(itemID, 1);
					break;
				case UnlockType.Ad:
					var adUnlockData = gameData.GetAdUnlockData(unlockID);
					inventory.AddUnlockItem(itemID, adUnlockData.times);
					break;
			}
		}

		/// <summary>
		/// Grants every Default-unlock avatar and asset that the inventory lacks, with IsNew false.
		/// The presence check uses the dictionary key, but the insert uses the entry's ItemID, so
		/// the two must match or Add can throw on a duplicate.
		/// </summary>
		private void VerifyDefaultUnlockItemToInventory()
		{
			Dictionary<string, AvatarData> avatarDataDic = gameData.avatarDataDictionary;
			foreach (var avatarData in avatarDataDic)
			{
				if(avatarData.Value.UnlockType != UnlockType.Default)
				{
					continue;
				}

				if(inventory.UnlockItems.ContainsKey(avatarData.Key))
				{
					continue;
				}

				UnlockItem unlockItem = new UnlockItem
				{
					ItemID = avatarData.Value.ItemID,
					IsNew = false,
					IsUnlock = true,
					UnlockRemainTimes = 0
				};
				inventory.UnlockItems.Add(avatarData.Value.ItemID, unlockItem);
			}

			Dictionary<string, AssetsData> assetsDataDic = gameData.assetsDataDictionary;
			foreach (var assetsData in assetsDataDic)
			{
				if (assetsData.Value.UnlockType != UnlockType.Default)
				{
					continue;
				}

				if (inventory.UnlockItems.ContainsKey(assetsData.Key))
				{
					continue;
				}

				UnlockItem unlockItem = new UnlockItem
				{
					ItemID = assetsData.Value.ItemID,
					IsNew = false,
					IsUnlock = true,
					UnlockRemainTimes = 0
				};
				inventory.UnlockItems.Add(assetsData.Value.ItemID, unlockItem);
			}
		}
		#endregion

		private void InitRemote()
		{
			ClientNetworkService cns = ClientNetworkService.Instance;
		}

		private void ClearRemote()
		{
			ClientNetworkService cns = ClientNetworkService.Instance;
			if (cns != null)
			{
			}
		}

		/// <summary>
		/// Values above 1 are clamped to 1, so 5 becomes 1. Values at or below 1 are stored as
		/// given. The state is saved but not pushed, and the reply carries the stored value.
		/// </summary>
		public void SetTutorialState(int stateCount)
		{
			if (stateCount > 1)
			{
				stateCount = 1;
			}

			state.TutorialState = stateCount;
			SaveState();

			clientService.RaiseReplySetTutorialStateEvent(MissionResult.Success, state.TutorialState);
		}

		public void GetTutorialState()
		{
			clientService.RaiseReplyGetTutorialStateEvent(state.TutorialState);
		}

		/// <summary>
		/// Replaces the whole flag value rather than combining bits with the one already stored.
		/// </summary>
		public void SetTutorialFlag(uint flag)
		{
			state.TutorialFlag = flag;
			SaveState();

			clientService.RaiseReplySetTutorialFlagEvent(MissionResult.Success, state.TutorialFlag);
		}

		public void GetTutorialFlag()
		{
			clientService.RaiseReplyGetTutorialFlagEvent(state.TutorialFlag);
		}

		public static LocalServerService Instance
		{
			get
			{
				return Nested.instance;
			}
		}

		#region Initialization
		/// <summary>
		/// Calling Init twice attaches the session and purchase handlers twice.
		/// </summary>
		public void Init()
		{
			int seed = Utility.GenerateRandomInt32();
			random = new System.Random(seed);
			objectiveManager = new ObjectiveManager();


			database = DatabaseService.Instance;
			bool loaded = database.Load();

			gameData = GameDataSet.Instance;
			gameData.Init();
			GameDataSet.Instance.Init();

			timeService = TimeService.Instance;

			// These lookups follow database.Load so that they return the stored records.
			player = database.FindPlayer();
			inventory = database.FindInventory();
			state = database.FindState();

			if (loaded)
			{
			}

			ConnectionController.Instance.SessionController.LoggedIn += SessionController_LoggedIn;
			ConnectionController.Instance.SessionController.LoggedOut += SessionController_LoggedOut;
			InitRemote();

			// Stays last because it reads gameData.productDataDictionary, which needs gameData to
			// be initialized.
			InitIAP();
		}
		
		/// <summary>
		/// The session handlers are detached only when the controller and its SessionController
		/// still exist. After this runs, gameData is null, so any later request throws.
		/// </summary>
		public void Shutdown()
		{
			ConnectionController cc = ConnectionController.Instance;
			if (cc != null && cc.SessionController != null)
			{
				ConnectionController.Instance.SessionController.LoggedIn -= SessionController_LoggedIn;
				ConnectionController.Instance.SessionController.LoggedOut -= SessionController_LoggedOut;
			}

			ClearRemote();

			objectiveManager = null;
			gameData = null;

			database.Shutdown();
		}
		#endregion

		/// <summary>
		/// MessageCreated is raised with the new message objects before the five remote data
		/// requests are sent. The switch to Online and NetworkModeChanged come last.
		/// </summary>
		private void SessionController_LoggedIn()
		{
			gameStateMessage = new GameStateMessage();
			accountMessage = new AccountMessage();
			if (MessageCreated != null)
			{
				MessageCreated();
			}

			ClientNetworkService.Instance.ServerService.GetGameStateData();
			ClientNetworkService.Instance.ServerService.GetAccountData();
			ClientNetworkService.Instance.ServerService.GetMailboxData();
			ClientNetworkService.Instance.ServerService.GetSocialData();
			ClientNetworkService.Instance.ServerService.GetPopup();

			networkMode = NetworkMode.Online;
			if (NetworkModeChanged != null)
			{
				NetworkModeChanged();
			}
		}

		/// <summary>
		/// Raised on every logout, even if the mode was already Offline.
		/// </summary>
		private void SessionController_LoggedOut()
		{
			networkMode = NetworkMode.Offline;
			if (NetworkModeChanged != null)
			{
				NetworkModeChanged();
			}
		}

		public void BeginGame()
		{
			DateTime timeNow = TimeUtility.Now();
			// 处理旧数据
			if (player.FlagName == null) { player.FlagName = "ICON_qizi_1"; }

			// The comparison uses the last start time held by PlayerCharacter.Instance. When that
			// falls on another day, the first game of the day is flagged.
			if (!TimeUtility.IsSameDay(PlayerCharacter.Instance.LastStartGameTime, timeNow))
			{
				player.DailyFirstGame = true;
			}

			player.LastStartGameTime = timeNow;

			// Repairs the inventory before the save: missed daily avatars, expired termly items
			// and default unlocks.
			VerifyDailyReward();
			VerifyTermlyData();
			VerifyDefaultUnlockItemToInventory();

			SavePlayer();
			SaveState();
			SaveInventory();

			SyncPlayer();
			SyncState();
			SyncInventory();
		}

		/// <summary>
		/// Saves without pushing anything to the client.
		/// </summary>
		public void EndGame()
		{
			SavePlayer();
			SaveInventory();
			SaveState();
		}

		private void DailyReset()
		{
		}

		#region Data synchro function
		/// <summary>
		/// Each Sync method pushes the record's message buffer through clientService. It does not
		/// save.
		/// </summary>
		public void SyncPlayer()
		{
			clientService.RaisePushPlayerDataEvent(player.GetMessageBuffer());
		}

		public void SyncInventory()
		{
			clientService.RaisePushInventoryDataEvent(inventory.GetMessageBuffer());
		}

		public void SyncState()
		{
			clientService.RaisePushStateDataEvent(state.GetMessageBuffer());
		}

		/// <summary>
		/// Each Save method hands the in-memory record to database.Update. It does not push.
		/// </summary>
		public void SavePlayer()
		{
			database.Update(player);
		}

		public void SaveInventory()
		{
			database.Update(inventory);
		}

		public void SaveState()
		{
			database.Update(state);
		}
		#endregion

		#region Service request handler
		/// <summary>
		/// The local server accepts any credentials and always replies Success with an empty
		/// string.
		/// </summary>
		public void CreateAccount(string username, string password)
		{
			clientService.RaiseReplyCreateAccountEvent(AccountResult.Success, String.Empty);
		}

		public void Login(string username, string password)
		{
			clientService.RaiseReplyLoginEvent(LoginResult.Success, String.Empty);
		}

		public void Logout()
		{
			clientService.RaiseReplyLogoutEvent(LoginResult.Success);
		}

		/// <summary>
		/// Only null or empty names are rejected. A name made only of spaces is accepted.
		/// </summary>
		public void SetUsername(string username)
		{
			if (String.IsNullOrEmpty(username))
			{
				clientService.RaiseReplySetUsernameEvent(AccountResult.InvalidUsername);
			}
			else
			{
				player.Username = username;
				SavePlayer();
				SyncPlayer();

				clientService.RaiseReplySetUsernameEvent(AccountResult.Success);
			}
		}

		public void SetUserIcon(string icon)
		{
		}

		public void GetPlayerData()
		{
			SyncPlayer();
		}

		public void GetInventoryData()
		{
			SyncInventory();
		}

		public void GetStateData()
		{
			SyncState();
		}

		public void ClaimNormalReward(int count)
		{
			var time = new TimeSpan(0, Config.NormalRewardSpan, 0);
			// The cooldown is Config.NormalRewardSpan minutes since the last reward. If the span
			// were 5 and the last reward was 3 minutes ago, 3 is less than 5, so the reply is
			// InvalidPayment.
			if (TimeUtility.Now() - player.LastRewardTime < time)
			{
				clientService.RaiseReplyClaimNormalRewardEvent(count, InventoryResult.InvalidPayment);
				return;
			}

			objectiveManager.PostEvent(KPIType.ViewRewardVideo, 1);

			// count is added directly, not through AddGold, so it is not clamped at zero.
			player.Gold += count;
			player.LastRewardTime = TimeUtility.Now();

			SavePlayer();
			SyncPlayer();
			clientService.RaiseReplyClaimNormalRewardEvent(count, InventoryResult.Success);
		}

		/// <summary>
		/// The name is not checked. Any value is stored and the reply is always Success.
		/// </summary>
		public void ChangePlayerFlag(string flagName)
		{
			player.FlagName = flagName;
			SavePlayer(); 
			SyncPlayer();
			clientService.RaiseReplyChangePlayerFlagEvent(SelectionResult.Success, flagName);
		}

		#endregion
	}
}
