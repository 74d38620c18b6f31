/*
 * Wraps a GameSceneData entry and its unlock record for a bindable collection view, with IsSelect
 * as the only changeable view state. The unlock record can be swapped later through UpdateMessage.
 * The constructor and UpdateMessage together keep the record non-null.
 */
using Dravetix.ColorRoad;
using Dravetix.DataBinding;

public class GameSceneItemModel : BindableObject, ICollectionViewItem
{
	GameSceneData nestData;
    UnlockItem nestMessage;

    bool isSelect;

    public GameSceneItemModel(GameSceneData data, UnlockItem messageData)
    {
        nestData = data;

        nestMessage = messageData;
        // A missing record becomes a locked placeholder, so IsUnlock can read it without a null
        // check.
        if(nestMessage == null)
        {
            nestMessage = new UnlockItem() { IsUnlock = false };
        }
    }

    public GameSceneData NestData
    {
        get
        {
            return nestData;
        }
    }

    public bool IsSelect
    {
        get
        {
            return isSelect;
        }
        set
        {
            SetProperty(ref isSelect, value);
        }
    }

    public string ItemName
    {
        get
        {
            return nestData.ItemName;
        }
    }

    public string PrefabName {
        get { return nestData.PrefabName; }
    }

    public string SceneName
    {
        get
        {
            return nestData.SceneName;
        }
    }

    public UnlockType UnlockType {
        get { return nestData.UnlockType; }
    }

    public SceneType SceneType
    {
        get
        {
            return nestData.SceneType;
        }
    }

    public bool IsUnlock {
        get {
            // Scenes with the Default unlock type count as unlocked whatever the record says.
            if (UnlockType == UnlockType.Default) {
                return true;
            }
            return nestMessage.IsUnlock; }
    }

	// Command
	public ICommand SelectCommand { get; set;  }
    public int Index { get; set; }

    public void UpdateMessage(UnlockItem messageData)
    {
        // A null update keeps the current record.
        if (messageData == null)
        {
            return;
        }

        nestMessage = messageData;
    }
}
