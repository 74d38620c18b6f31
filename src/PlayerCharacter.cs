/*
 * Shared player profile that exposes a PlayerMessage's fields as bindable properties under the
 * name "PlayerInfo". InitInstance creates the message and registers this object with
 * BindingManager. It relays every PropertyChanged from the message as its own, and it subscribes
 * to player-data pushes that deserialize into the message. ClearInstance reverses these steps.
 * Most getters read playerMsg directly and throw until InitInstance has run.
 */
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using Lidgren.Network;
using System;
using UnityEngine;

public class PlayerCharacter : BindableObject
{
	public const string BindingName = "PlayerInfo";

	internal bool disableEndlessgachaboxTipPop = false;

	private ClientService clientService;

	private PlayerMessage playerMsg;

	private PlayerCharacter()
	{
	}

	public string PlayerName
	{
		get
		{
			// An empty or missing username falls back to a fixed placeholder, the same one
			// GetRandomName returns when no name list exists.
			if (string.IsNullOrEmpty(playerMsg.Username))
				return "高手请改名";
			return playerMsg.Username;
		}
	}

	public string PlayerIcon
	{
		get
		{
			// An empty icon string becomes null, so callers need only a null check.
			if (string.IsNullOrEmpty(playerMsg.UserIcon))
				return null;
			return playerMsg.UserIcon;
		}
	}

	public long Gold
	{
		get { return playerMsg.Gold; }
	}

	public float NextLevelExp
	{
		get
		{
			int cLevel = Instance.Level;
			PlayerLevelData levelData = null;
			// A level missing from the table has no next threshold; it reads 0.
			if (!GameDataSet.Instance.playerLevelDataDictionary.TryGetValue(cLevel, out levelData))
				return 0;
			return levelData.Experience;
		}
	}

	public int TotalExp
	{
		get { return playerMsg.TotalExp; }
	}

	public long Diamond
	{
		get { return playerMsg.Diamond; }
	}

	public int Level
	{
		get { return playerMsg.Level; }
	}

	public string CurrentAvatar
	{
		get
		{
			// This is the only getter that guards against null, giving a default avatar before
			// InitInstance.
			return playerMsg == null ? "Avatar1" : playerMsg.CurrentAvatar;
		}
	}

	public DateTime LastSignInTime
	{
		get { return playerMsg.LastSignInTime; }
	}

	public DateTime LastStartGameTime
	{
		get { return playerMsg.LastStartGameTime; }
	}

	public int SignInDays
	{
		get { return playerMsg.SignInDays; }
	}

	public DateTime LastTermlyRewardTime
	{
		get { return playerMsg.LastTermlyRewardTime; }
	}

	public PlayerMessage PlayerMsg
	{
		get { return playerMsg; }
	}

	public void InitInstance()
	{
		clientService = ClientService.Instance;

		playerMsg = new PlayerMessage();
		BindingManager.Instance.AddSource(this, PlayerCharacter.BindingName);
		playerMsg.PropertyChanged += OnPlayerMsgPropertyChanged;
		RegisterClientService();
	}

	public void ClearInstance()
	{
		playerMsg.PropertyChanged -= OnPlayerMsgPropertyChanged;
		UnregisterClientService();
		BindingManager.Instance.RemoveSource(this);
		clientService = null;
	}

	private void RegisterClientService()
	{
		// A missing ClientService is logged and nothing is subscribed, so pushes never reach
		// playerMsg.
		if (clientService == null)
		{
			Debug.LogError("ClientService is null.");
			return;
		}
		clientService.PushPlayerDataEvent += OnPushPlayerDataEvent;
	}

	private void UnregisterClientService()
	{
		if (clientService == null)
		{
			Debug.LogError("ClientService is null.");
			return;
		}
		clientService.PushPlayerDataEvent -= OnPushPlayerDataEvent;
	}

	private void OnPushPlayerDataEvent(NetBuffer buffer)
	{
		playerMsg.Deserialize(buffer);
	}

	private void OnPlayerMsgPropertyChanged(object obj, string property)
	{
		// Relays the message's property name unchanged, so bindings must use the message's
		// property names.
		NotifyPropertyChanged(property);
	}

	public string GetRandomName()
	{
		string name = "高手请改名";
		if (GameDataSet.Instance.nameDataList == null)
		{
			return name;
		}

		int listLength = GameDataSet.Instance.nameDataList.Count;
		// Integer Random.Range excludes the upper bound, giving 0 to Count-1; an empty list gives
		// 0, and the indexing below then throws.
		int nameIndex = UnityEngine.Random.Range(0, listLength);

		name = GameDataSet.Instance.nameDataList[nameIndex];
		return name;
	}

	public static string ConvertCurrenyTypeToIconName(CurrencyType type)
	{
		switch (type)
		{
			case CurrencyType.Gold:
				{
					return "Icon_jinbi";
				}
			case CurrencyType.Soul:
				{
					return "Icon_hun";
				}
			// Any other currency type falls back to the gold icon.
			default:
				{
					return "Icon_jinbi";
				}
		}
	}

	class Nested
	{
		internal static readonly PlayerCharacter instance = new PlayerCharacter();
	}

	public static PlayerCharacter Instance
	{
		get { return Nested.instance; }
	}
}
