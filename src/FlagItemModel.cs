/*
 * Bindable data for one selectable icon entry: every setter goes through SetProperty so bound
 * views update, and SelectCommand is left for the owning view model to assign.
 */
using UnityEngine;
using Dravetix.DataBinding;

public class FlagItemModel : BindableObject
{
    private string iconName;
    public string IconName
    {
        get { return iconName; }
        set { this.SetProperty(ref iconName, value); }
    }

    private bool selected;
    public bool Selected
    {
        get { return selected; }
        set { this.SetProperty(ref selected, value); }
    }

    private bool isHeadIcon;

    public bool IsHeadIcon
    {
        get { return isHeadIcon; }
        set { this.SetProperty(ref isHeadIcon, value);
        }
    }

    public ICommand SelectCommand
    {
        get;
        set;
    }
}
