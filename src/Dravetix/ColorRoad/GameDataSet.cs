/*
 * Loads the game's configuration tables once through DataManager and keeps them in dictionaries
 * keyed by ID, level, rank, category or day, then answers lookups from them. Init must run before
 * any getter, since the tables stay null until LoadData fills them. Each load reads a container
 * from a resource path and copies its item lists into one or more tables. The getters use
 * TryGetValue, log a warning on a miss and return the default value. The single shared object is
 * reached through Instance.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;
using Dravetix.Protocol;
using UnityEngine;

namespace Dravetix.ColorRoad
{
    public class GameDataSet
    {
	    private static readonly ILogger logger = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        
		// static instance
		private class Nested
		{
			/// <summary>
			/// An explicit static constructor stops the type from being marked beforefieldinit, so
			/// the instance is built on the first Instance access, once, under the runtime's
			/// type-initialization lock.
			/// </summary>
			static Nested() {}

			internal static readonly GameDataSet instance = new GameDataSet();
		}

		public static GameDataSet Instance
		{
			get
			{
				return Nested.instance;
			}
		}
        
		/// <summary>
		/// Set only after LoadData returns; if a load throws, it stays false and a later Init
		/// starts loading again from scratch.
		/// </summary>
		private bool initialized;

		public Dictionary<string, CurrencyItemData> currencyItemDataDictionary; //store config
		public Dictionary<string, List<string>> hintDataDictionary; //store config
		public Dictionary<int, PlayerLevelData> playerLevelDataDictionary;
		public Dictionary<string, AvatarData> avatarDataDictionary;
		public Dictionary<string, AssetsData> assetsDataDictionary;
		public List<string> nameDataList;
		public Dictionary<string, AdUnlockData> adUnlockDataDictionary;
		public Dictionary<string, CurrencyUnlockData> currencyUnlockDataDictionary;
		public Dictionary<int, GameRewardData> gameRewardDataDictionary;
		public List<SoloRewardData> soloRewardDataList;
		public Dictionary<int, GameRewardData> royaleRewardDataDictionary;
		public Dictionary<string, GameSceneData> gameSceneDataDictionary;
		public Dictionary<int, HoleItemData> holeDataDictionary;
		public Dictionary<int, HoleItemData> royaleHoleDictionary;
		public Dictionary<int, HoleItemData> soloHoleDictionary;
		public Dictionary<string, AdvertisementItem> advertisementItemDictionary;
		public Dictionary<AdCategory, AdvertisementItem> advertisementItemCategoryDictionary;

		public Dictionary<string, ProductData> productDataDictionary;

		public Dictionary<int, MissionData> missionDataDictionary;
		public Dictionary<KPIType, KPIConfig> kpiDataDictionary;
		public Dictionary<int, DailyRewardData> dailyRewardDictionary;
		public Dictionary<string, TermlyRewardData> termlyRewardDictionary;

		/// <summary>
		/// Set by Init; LoadData fetches DataManager.Instance into its own local variable and does
		/// not read this field.
		/// </summary>
		private DataManager dm;

		public void Init()
		{
			// Repeat calls return at once, so the tables are loaded a single time.
			if (initialized)
				return;

			dm = DataManager.Instance;
			LoadData();
			initialized = true;
		}

		void LoadData()
		{
			var dm = DataManager.Instance;
			// No data file holds currency items; the table stays empty so lookups miss.
			currencyItemDataDictionary = new Dictionary<string, CurrencyItemData> ();
			
			{
				var data = dm.Load <HintDataContainer> ("Client/HintData");
				hintDataDictionary = new Dictionary<string, List<string>>();
				foreach (var item in data.HintItems) 
				{
					// Hints are grouped by tag: several rows with the same tag become one list,
					// e.g. two rows tagged X give X mapped to [first, second].
					if (hintDataDictionary.ContainsKey (item.Tag))
					{
						hintDataDictionary[item.Tag].Add(item.Description);
					}
					else
					{
						hintDataDictionary.Add (item.Tag, new List<string>{item.Description});
					}
				}					
			}
			{
				var data = dm.Load <PlayerLevelContainer> ("Common/PlayerLevelData");
				playerLevelDataDictionary = new Dictionary<int, PlayerLevelData> ();
				foreach (var item in data.PlayerLevelItems) 
				{
					// Dictionary.Add throws on a repeated key, so a duplicate level, ID, rank,
					// category or day in any table aborts the whole load here or in the later
					// blocks.
					playerLevelDataDictionary.Add (item.Level, item);
				}					
			}
			{
				var data = dm.Load <AvatarContainer> ("Common/AvatarData");
				avatarDataDictionary = new Dictionary<string, AvatarData> ();
				foreach (var item in data.AvatarItems) 
				{
					avatarDataDictionary.Add (item.ItemID, item);
				}
			}
			{
				var data = dm.Load <AssetsContainer> ("Common/AssetsData");
				assetsDataDictionary = new Dictionary<string, AssetsData> ();
				foreach (var item in data.AssetsItems) 
				{
					assetsDataDictionary.Add (item.ItemID, item);
				}					
			}
			{
				var data = dm.Load<UnlockContainer>("Common/UnlockData");
				adUnlockDataDictionary = new Dictionary<string, AdUnlockData>();
				currencyUnlockDataDictionary = new Dictionary<string, CurrencyUnlockData>();
				foreach (var item in data.AdUnlockItems)
				{
					adUnlockDataDictionary.Add(item.ItemID, item);
				}

				foreach (var item in data.CurrencyUnlockItems)
				{
					currencyUnlockDataDictionary.Add(item.ItemID, item);
				}
			}
			{
				var data = dm.Load<NameContainer>("Common/Name");
				nameDataList = new List<string>();
				foreach (var item in data.NameDataItems)
				{
					// Names are copied in file order.
					nameDataList.Add(item);
				}					
			}
			{
				var data = dm.Load<GameRewardContainer>("Common/GameRewardData");
				gameRewardDataDictionary = new Dictionary<int, GameRewardData>();
				soloRewardDataList = new List<SoloRewardData>();
				royaleRewardDataDictionary = new Dictionary<int, GameRewardData>();
				foreach (var item in data.GameRewardItems)
				{
					gameRewardDataDictionary.Add(item.Rank, item);
				}
				foreach (var item in data.SoloRewardItems)
				{
					// Solo rewards are kept as a list in file order, not keyed by rank like the
					// other two reward tables.
					soloRewardDataList.Add(item);
				}
				foreach (var item in data.RoyaleRewardItems)
				{
					royaleRewardDataDictionary.Add(item.Rank, item);
				}
			}
			{
				var data = dm.Load<GameSceneContainer>("Common/GameSceneData");
				gameSceneDataDictionary = new Dictionary<string, GameSceneData>();
				foreach (var item in data.GameSceneItems)
				{
					gameSceneDataDictionary.Add(item.ItemID, item);
				}
			}
			{
				var data = dm.Load<HoleDataContainer>("Client/HoleData");
				holeDataDictionary = new Dictionary<int, HoleItemData>();
				royaleHoleDictionary = new Dictionary<int, HoleItemData>();
				soloHoleDictionary = new Dictionary<int, HoleItemData>();
				foreach (var item in data.HoleItems)
				{
					// Story, battle royale and solo holes come from one file but go into three
					// separate level-keyed tables; GetHoleData picks one of them.
					holeDataDictionary.Add(item.Level, item);
				}
				foreach (var item in data.RoyaleHoleItems)
				{
					royaleHoleDictionary.Add(item.Level, item);
				}
				foreach (var item in data.SoloHoleItems)
				{
					soloHoleDictionary.Add(item.Level, item);
				}
			}
			{
				var data = dm.Load<AdvertisementContainer> ("Common/AdvertisementData");
				advertisementItemDictionary = new Dictionary<string, AdvertisementItem> ();
				advertisementItemCategoryDictionary = new Dictionary<AdCategory, AdvertisementItem> ();
				foreach (var item in data.AdvertisementItems) 
				{
					this.advertisementItemDictionary.Add (item.ItemID, item);
					// Each ad is indexed by ID and by category, so a category can map to at most
					// one ad.
					this.advertisementItemCategoryDictionary.Add (item.Category, item);
				}
			}
			
			{
				var data = dm.Load <ProductContainer> ("Common/ProductData");
				productDataDictionary = new Dictionary<string, ProductData> ();
				foreach (var item in data.Products) 
				{
					productDataDictionary.Add (item.productID, item);
				}
			}
			{
				var data = dm.Load<KPIContainer> ("Common/KPIData");
				kpiDataDictionary = new Dictionary<KPIType, KPIConfig> ();
				foreach (var item in data.configItems) 
				{
					kpiDataDictionary.Add (item.Type, item);
				}					
			}
			{
				var data = dm.Load<MissionContainer> ("Common/MissionData");
				missionDataDictionary = new Dictionary<int, MissionData> ();
				foreach (var item in data.MissionItems) 
				{
					missionDataDictionary.Add (item.MissionID, item);
				}					
			}
			{
				var data = dm.Load<DailyRewardContainer> ("Common/DailyRewardData");
				dailyRewardDictionary = new Dictionary<int, DailyRewardData> ();
				termlyRewardDictionary = new Dictionary<string, TermlyRewardData> ();
				foreach (var item in data.DailyRewardItems) 
				{
					// One reward row is filed under every day in its Container, e.g. Container [1,
					// 2, 3] maps days 1, 2 and 3 to the same row.
					foreach (var key in item.Container)
					{
						dailyRewardDictionary.Add (key, item);
					}
				}					
				foreach (var item in data.TermlyRewardItems) 
				{
					termlyRewardDictionary.Add (item.ItemID, item);
				}
			}
		}
		
		/// <summary>
		/// Gets the item data given an itemID.
		/// </summary>
		public CurrencyItemData GetCurrencyItemData(string itemID)
		{
			CurrencyItemData item;
			// On a miss TryGetValue leaves item at its default, which the caller gets after the
			// warning; with the currency table left empty, every call takes this branch.
			if (!this.currencyItemDataDictionary.TryGetValue(itemID, out item))
			{
				logger.Warn("Invalid itemID {0}", itemID);
			}

			return item;
		}

		public string GetHintText(string tag)
		{
			List<string> itemList;
			if (!this.hintDataDictionary.TryGetValue(tag, out itemList))
			{
				logger.Warn("Invalid itemID {0}", tag);
			}

			// Covers both an unknown tag, where itemList was left null, and a tag with an empty
			// list.
			if (itemList == null || itemList.Count == 0)
			{
				return null;
			}

			// Range with int bounds excludes the upper end, so with 3 hints the index is 0, 1 or
			// 2.
			var index = UnityEngine.Random.Range(0, itemList.Count);
			return itemList[index];
		}

		public PlayerLevelData GetPlayerLevelData(int level)
		{
			PlayerLevelData item;
			if (!this.playerLevelDataDictionary.TryGetValue(level, out item))
			{
				logger.Warn("Invalid itemID {0}", level);
			}
			return item;
		}
		public AvatarData GetAvatarData(string itemID)
		{
			AvatarData item;
			if (!this.avatarDataDictionary.TryGetValue(itemID, out item))
			{
				logger.Warn("Invalid itemID {0}", itemID);
			}
			return item;
		}
		
		public AssetsData GetAssetsData(string itemID)
		{
			AssetsData item;
			if (!this.assetsDataDictionary.TryGetValue(itemID, out item))
			{
				logger.Warn("Invalid itemID {0}", itemID);
			}
			return item;
		}

		public GameSceneData GetGameSceneData(string itemID)
		{
			GameSceneData item;
			if (!this.gameSceneDataDictionary.TryGetValue(itemID, out item))
			{
				logger.Warn("Invalid itemID {0}", itemID);
			}
			return item;
		}
		public AdUnlockData GetAdUnlockData(string itemID)
		{
			AdUnlockData item;
			if (!this.adUnlockDataDictionary.TryGetValue(itemID, out item))
			{
				logger.Warn("Invalid itemID {0}", itemID);
			}
			return item;
		}

		public CurrencyUnlockData GetCurrencyUnlockData(string itemID)
		{
			CurrencyUnlockData item;
			if (!this.currencyUnlockDataDictionary.TryGetValue(itemID, out item))
			{
				logger.Warn("Invalid itemID {0}", itemID);
			}
			return item;
		}

		/// <summary>
		/// BattleRoyale reads the royale table, Story reads the story table and any other mode
		/// reads the solo table; a missing level returns the default with no warning, unlike the
		/// other getters.
		/// </summary>
		public HoleItemData GetHoleData(int level, LevelMode mode)
		{
			HoleItemData item;
			if (mode == LevelMode.BattleRoyale)
			{
				this.royaleHoleDictionary.TryGetValue(level, out item);
				return item;
			}
			if (mode == LevelMode.Story)
			{
				this.holeDataDictionary.TryGetValue(level, out item);
				return item;
			}
			this.soloHoleDictionary.TryGetValue(level, out item);
			return item;
		}
		


		/// <summary>
		/// Gets the advertisement item data given item category
		/// </summary>
		public AdvertisementItem GetAdvertisementItemData(AdCategory category)
		{
			AdvertisementItem item;
			if (!this.advertisementItemCategoryDictionary.TryGetValue(category, out  item))
			{
				logger.Warn("Invalid AdCategory {0}", category);
			}

			return item;
		}
		
		/// <summary>
		/// Gets the advertisement item data given itemID.
		/// </summary>
		public AdvertisementItem GetAdvertisementItemData(string itemID)
		{
			AdvertisementItem item;
			if (!this.advertisementItemDictionary.TryGetValue(itemID, out item))
			{
				logger.Warn("Invalid itemID {0}", itemID);
			}

			return item;
		}

		public ProductData GetProductData(string productID)
		{
			ProductData item;
			if (!this.productDataDictionary.TryGetValue(productID, out item))
			{
				logger.Warn("Invalid product ID {0}", productID);
			}

			return item;
		}
		public KPIConfig GetKPIData(KPIType type)
		{
			KPIConfig item;
			if (!this.kpiDataDictionary.TryGetValue(type, out item))
			{
				logger.Warn("Invalid KPI type {0}", type);
			}

			return item;
		}

		public MissionData GetMissionData(int missionID)
		{
			MissionData item;
			if (!this.missionDataDictionary.TryGetValue(missionID, out item))
			{
				logger.Warn("Invalid mission id {0}", missionID);
			}

			return item;
		}
		public DailyRewardData GetDailyRewardData(int day)
		{
			DailyRewardData item;
			// Keys are the day numbers listed in each row's Container, not row positions.
			if (!this.dailyRewardDictionary.TryGetValue(day, out item))
			{
				logger.Warn("Invalid day {0}", day);
			}
			return item;
		}
		public TermlyRewardData GetTermlyRewardData(string itemID)
		{
			TermlyRewardData item;
			if (!this.termlyRewardDictionary.TryGetValue(itemID, out item))
			{
				logger.Warn("Invalid termly id {0}", itemID);
			}
			return item;
		}
    }
}
