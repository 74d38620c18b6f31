/*
 * Keeps the client's inventory and state messages in one shared instance and fills them from
 * server pushes. CreateInstance makes fresh messages and, when a ClientService exists, subscribes
 * handlers that deserialize each pushed NetBuffer into them. The dictionary properties read
 * straight through to those messages, so they need CreateInstance first. ClearInstance undoes the
 * subscriptions and also needs CreateInstance first.
 */
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using Lidgren.Network;
public class BagManager
{
	private InventoryMessage inventoryMsg;
	private StateMessage stateMsg;

	private BagManager()
	{
	}

	public ObservableDictionary<string, UnlockItem> UnlockItemDictionary
	{
		get { return inventoryMsg.UnlockItems; }
	}

	public ObservableDictionary<int, DailyRewardItem> DailyRewardDictionary
	{
		get { return stateMsg.DailyRewardItems; }
	}

	public ObservableDictionary<string, TermlyItem> TermlyItems
	{
		get { return inventoryMsg.TermlyItems; }
	}

	public InventoryMessage InventoryMsg
	{
		get { return inventoryMsg; }
	}

	/// <summary>
	/// A second call replaces both messages and adds the push handlers again, so each push is then
	/// deserialized twice.
	/// </summary>
	public void CreateInstance()
	{
		inventoryMsg = new InventoryMessage();
		stateMsg = new StateMessage();
		if (ClientService.Instance != null)
		{
			var client = ClientService.Instance;

			client.PushInventoryDataEvent += clientService_PushInventoryInfoEvent;
			client.PushStateDataEvent += client_PushStateDataEvent;
		}
		// Bind to inventory message property changed
		inventoryMsg.UnlockItems.CollectionChanged += this.UnlockItems_CollectionChanged;
	}

	public void ClearInstance()
	{
		if (ClientService.Instance != null)
		{
			var client = ClientService.Instance;
			client.PushStateDataEvent -= client_PushStateDataEvent;
			client.PushInventoryDataEvent -= clientService_PushInventoryInfoEvent;
		}
		inventoryMsg.UnlockItems.CollectionChanged -= this.UnlockItems_CollectionChanged;
	}

	void clientService_PushInventoryInfoEvent(NetBuffer buffer)
	{
		inventoryMsg.Deserialize(buffer);
	}

	void client_PushStateDataEvent(NetBuffer buffer)
	{
		stateMsg.Deserialize(buffer);
	}

	void UnlockItems_CollectionChanged(object arg1, NotifyCollectionChangedEventArgs arg2)
	{
	}

	/// <summary>
	/// The single instance lives in this nested class's static field, and Instance always returns
	/// that same object.
	/// </summary>
	class Nested
	{
		internal static readonly BagManager instance = new BagManager();
	}

	public static BagManager Instance
	{
		get { return Nested.instance; }
	}
}
