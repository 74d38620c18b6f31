/*
 * Bindable toast view model: ShowText sets the bound Description, fires the pop animation trigger,
 * and keeps a toast message box open until duration seconds of real time pass with no further
 * text. A message box is opened only when no close timer is running, so rapid calls reuse one box
 * and each call restarts the timer. Calls flagged popLockInfo are dropped within coolDown seconds
 * of the last shown flagged call.
 */
using Dravetix.DataBinding;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ToastViewModel : BindableMonoBehaviour
{
    private const string BindingName = "ToastViewModel";

    public float duration = 2;
    public float coolDown = 30;
    private float lastShowTime = 0.0f;

    private string description;
    private Coroutine closeTask;
    private AnimatorTrigger generalPopEvent = new AnimatorTrigger();

    public string Description
    {
        get
        {
            return this.description;
        }

        set
        {
            SetProperty(ref this.description, value, "Description");
        }
    }

    public AnimatorTrigger GeneralPopEvent
    {
        get
        {
            return generalPopEvent;
        }

        set
        {
            SetProperty(ref generalPopEvent, value, "GeneralPopEvent");
        }
    }

    private static ToastViewModel instance;
    public static ToastViewModel Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ToastViewModel)) as ToastViewModel;

                if (!instance)
                {
                    Debug.Log("Can not find ToastViewModel instance");
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        BindingManager.Instance.AddSource(this, BindingName);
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
    /// Waits in real time, so Time.timeScale doesn't delay the close; clearing closeTask lets the
    /// next ShowText open a new box.
    /// </summary>
    IEnumerator CloseToast()
    {
        yield return new WaitForSecondsRealtime(duration);
        MessageBoxManager.Instance.ClosePending("ToastMessageBox", true);
        closeTask = null;
    }

    public void ShowText(string text, bool popLockInfo = false)
    {
        // Example with coolDown 30: a flagged call at 10 s of unscaled time shows, one at 25 s is
        // dropped, one at 41 s shows and resets the mark. Because lastShowTime starts at 0,
        // flagged calls in the first 30 s are dropped too; unflagged calls neither check nor
        // update it.
        if (popLockInfo)
        {
            if (Time.unscaledTime - lastShowTime < coolDown)
                return;
        }

        if (popLockInfo)
        {
            lastShowTime = Time.unscaledTime;
        }

        // 吐司信息专用弹窗逻辑
        // 吐司/超时专用弹窗必须超过时间限制后才能弹出
        if (closeTask == null)
        {
            // 先插入一个弹窗表示吐司开始
            MessageBoxManager.Instance.PendingOpen("ToastMessageBox", ScreenPanelsContainer.DummyMsgBoxArgs, 0);
        }

        Description = text;

        GeneralPopEvent.ResetTrigger();
        GeneralPopEvent.SetTrigger();

        if (closeTask != null)
        {
            StopCoroutine(closeTask);
            closeTask = null;
        }
        closeTask = StartCoroutine(CloseToast());
    }

}
