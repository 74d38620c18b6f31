/*
 * Bindable view model for a simulated opponent-matching screen, registered with the binding
 * manager under BindName in Start and removed in OnDestroy. FindVirtualPlayer fills VirtualList
 * with the player's own entry followed by rivals drawn by VirtualHeadController, and hands that
 * controller two callbacks. UpdateVirtualListState receives elapsed time and raises LoadCount as
 * rivals finish loading. FindDown clears the list, closes the current message box and runs the
 * caller's completion action once.
 */
using Dravetix.DataBinding;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class VirtualFindPlayerViewModel : BindableMonoBehaviour
{
    public const string BindName = "VirtualFindPlayerViewModel";
    public const string TitleColor = "#26B8F9FF";

    #region ViewModel状态
    private Action FindPlayerDownAction;
    /// <summary>匹配到的虚拟玩家</summary>
    public ObservableList<VirtualFindItemModel> VirtualList
    {
        get { return virtualList; }
        set { SetProperty(ref virtualList, value, "VirtualList"); }
    }

    public GameType CurrentGameType
    {
        get { return currentGameType; }
        set { SetProperty(ref currentGameType, value, "CurrentGameType"); }
    }

    public int LoadCount
    {
        get
        {
            return loadCount;
        }
        set
        {
            // LoadCountDesc is rebuilt only when SetProperty reports a change, wrapping the count
            // in a TitleColor tag, for example <color=#26B8F9FF>3</color>.
            if (SetProperty(ref loadCount, value, "LoadCount"))
            {
                LoadCountDesc = string.Format("<color={0}>{1}</color>", TitleColor, value);
            }
        }
    }

    public string LoadCountDesc
    {
        get { return loadCountDesc; }
        set { SetProperty(ref loadCountDesc, value, "LoadCountDesc"); }
    }

    #endregion

    #region 内部数据

    /// <summary>对局玩家信息</summary>
    private ObservableList<VirtualFindItemModel> virtualList;
    private GameType currentGameType;
    private int loadCount;
    private string loadCountDesc;

    private static VirtualFindPlayerViewModel instance;
    public GameType testType;

    #endregion

    #region public方法
    public static VirtualFindPlayerViewModel Instance
    {
        get
        {
            // Searches the scene when nothing is cached, which includes after OnDisable has
            // cleared the instance. It may still return null, after logging a message.
            if (!instance)
            {
                instance = FindObjectOfType<VirtualFindPlayerViewModel>();
                if (!instance)
                {
                    Debug.Log("Can not find VirtualFindPlayerViewModel instance");
                }
            }

            return instance;
        }
    }
    #endregion

    #region 生命周期函数

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        virtualList = new ObservableList<VirtualFindItemModel>();
        BindingManager.Instance.AddSource(this, BindName);
    }

    void OnDisable()
    {
        instance = null;
    }

    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }

    /// <summary>
    /// 匹配随机对手
    /// </summary>
    /// <param name="type">游戏类型</param>
    /// <param name="FindDownCallBack">匹配结束回调</param>
    public void FindVirtualPlayer(GameType type, Action FindDownCallBack = null, bool inGame = false)
    {
        FindPlayerDownAction = FindDownCallBack;

        if (GameType.SoloGame == type) // 单人模式 客户端 不显示虚拟玩家匹配
        {
            FindDown();
            return;
        }

        CurrentGameType = type;
        // The controller only stores these callbacks here and calls them from its own Update, so
        // the list filled below is complete before any callback arrives.
        List<VirtualItemConfig> virtualItemConfigs = VirtualHeadController.Instance.RandomRival(type, FindDown, UpdateVirtualListState);
        virtualList.Clear();

        string myFlagName = PlayerCharacter.Instance.PlayerMsg.FlagName;
        var playerIsFlag = false;
        // Outside a game, the player's flag name is matched against the main menu's flag items and
        // counts as a flag when that item is not a head icon; if nothing matches, it stays false.
        // In a game, the score view model supplies the value.
        if (!inGame)
        {
            foreach (var item in MainMenuViewModel.Instance.FlagItemList)
            {
                if (item.IconName == myFlagName)
                {
                    playerIsFlag = !item.IsHeadIcon;
                    break;
                }
            }
        }
        else
        {
            playerIsFlag = ScoreViewModel.Instance.PlayerIsFlagHead;
        }

        // The player's own entry always comes first, with a time of 0.
        virtualList.Add(new VirtualFindItemModel(myFlagName, 0, playerIsFlag, true));

        foreach (var virtualItem in virtualItemConfigs)
        {
            virtualList.Add(new VirtualFindItemModel(virtualItem.iconName, virtualItem.time, virtualItem.isFlagIcon, false));
        }
    }

    private void FindDown()
    {
        if (virtualList.Count > 0)
        {
            virtualList.Clear();
        }

        MessageBoxManager.Instance.CloseCurrentMessagebox(true);

        // The action is cleared after it runs, so a later completion does not invoke it again.
        if (FindPlayerDownAction != null)
        {
            FindPlayerDownAction();
            FindPlayerDownAction = null;
        }
    }

    /// <summary>
    /// Marks each entry as loaded once time exceeds its virtualLoadTime. Marks stick, so LoadCount
    /// only grows during one search. With virtualLoadTime values 0, 1.5 and 3 and a time of 2, two
    /// entries are loaded and LoadCount becomes 2.
    /// </summary>
    private void UpdateVirtualListState(float time)
    {
        if (virtualList.Count == 0)
        {
            return;
        }

        var num = 0;
        foreach (var item in virtualList)
        {
            if (item.LoadingDown == false && time > item.virtualLoadTime)
            {
                item.LoadingDown = true;
            }

            if (item.LoadingDown)
            {
                num++;
            }
        }
        LoadCount = num;
    }

    /// <summary>
    /// 测试寻找玩家
    /// </summary>
    [ContextMenu("TestFindPlayer")]
    public void FindPlayerTest()
    {
        MessageBoxManager.Instance.Open("VirtualFindMessageBox", ScreenPanelsContainer.DummyMsgBoxArgs);

        FindVirtualPlayer(testType);
    }
    #endregion
}
