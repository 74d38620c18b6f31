using Dravetix.DataBinding;

/// <summary>
/// One player of the rival search: its flag or head icon, and whether it has loaded yet.
/// </summary>
public class VirtualFindItemModel : BindableObject
{
    /// <summary>Seconds into the search at which this player has loaded.</summary>
    public float virtualLoadTime;

    private string iconName;
    private bool isFlagIcon;
    private bool isPlayer;
    private bool loadingDown;

    public VirtualFindItemModel(string iconName, float loadTime, bool isFlagIcon, bool isPlayer)
    {
        this.iconName = iconName;
        virtualLoadTime = loadTime;
        this.isFlagIcon = isFlagIcon;
        this.isPlayer = isPlayer;
    }

    public string IconName
    {
        get { return iconName; }
    }

    public bool IsFlagIcon
    {
        get { return isFlagIcon; }
    }

    public bool IsPlayer
    {
        get { return isPlayer; }
    }

    public bool LoadingDown
    {
        get { return loadingDown; }
        set { SetProperty(ref loadingDown, value); }
    }
}
