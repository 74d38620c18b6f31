/*
 * Runs a loading screen that loads each scene name in LevelLoaderManager.sceneSequence one after
 * another, additively, and publishes progress, percent and a random tip as bindable properties.
 * Start begins the first load through LoadScene and DoLoadScene. Update then polls the stored
 * AsyncOperation every frame and folds its progress into one fraction across the whole sequence.
 * It allows activation once the operation reaches 0.9, and on completion either starts the next
 * scene or destroys the loading panel and raises SceneLoadDone. The sequence must be set before
 * this object starts, since Start reads it at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravetix.DataBinding;
using UnityEngine.UI;

public class GameLevelLoader : BindableMonoBehaviour
{
    /// <summary>
    /// Static so other code can poll it; Awake resets it to false, and it is set true only after
    /// the last scene in the sequence has finished.
    /// </summary>
    public static bool SceneLoadDone;
    public GameObject loadingPanel;
    public string[] tipsSet = {
        "地面上的东西都能吃哦",
        "迅速的吞食一切才能最终制霸",
        "吞食掉对手能获得跟多的分"
    };
    public int tipsPictureCount = 4;

    /// <summary>
    /// Added to the computed fraction before clamping so the bar runs ahead of real progress; e.g.
    /// with 0.1 a raw 0.45 shows 0.55.
    /// </summary>
    public float offset = 0.1f;
    /// <summary>
    /// When false, a loaded scene is held at Unity's 0.9 mark without activating, so Update never
    /// sees isDone and the next scene is not started.
    /// </summary>
    public bool sceneActivation = true;

    /// <summary>
    /// Index into LevelLoaderManager.sceneSequence of the scene now loading; it also counts the
    /// scenes already finished in the progress sum.
    /// </summary>
    private int currentLoadIndex;
    /// <summary>
    /// Null while no load is active, both before the coroutine's end-of-frame yield and between
    /// scenes, which makes Update return early.
    /// </summary>
    private AsyncOperation async;
    private bool almostDone;
    private float progress;

    private string tipsText;
    private int tipsPictureIndex;
    private int progressPercent;

    /// <summary>
    /// Each of these setters goes through SetProperty with its property name, so bound views are
    /// notified under exactly these names.
    /// </summary>
    public int ProgressPercent
    {
        get
        {
            return progressPercent;
        }
        set
        {
            SetProperty(ref progressPercent, value, "ProgressPercent");
        }
    }

    public int TipsPictureIndex
    {
        get
        {
            return tipsPictureIndex;
        }
        set
        {
            SetProperty(ref tipsPictureIndex, value, "TipsPictureIndex");
        }
    }
    

    public string TipsText
    {
        get
        {
            return tipsText;
        }
        set
        {
            SetProperty(ref tipsText, value, "TipsText");
        }
    }

    public float Progress
    {
        get
        {
            return progress;
        }
        set
        {
            SetProperty(ref progress, value, "Progress");
        }
    }

    /// <summary>
    /// Read-only view of the flag Update sets once the current scene's raw progress reaches 0.9.
    /// </summary>
    public bool AlmostDone
    {
        get
        {
            return almostDone;
        }
    }
    
    /// <summary>
    /// 显示进度条
    /// </summary>
    void Awake()
    {
        SceneLoadDone = false;
        //显示进度条
        progress = 0.01f;
        progressPercent = (int)(progress * 100);
        // Restores normal time in case the previous scene left it paused or scaled; unused assets
        // are then released and a collection forced before loading.
        Time.timeScale = 1;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        //选择随机提示
        TipsText = tipsSet[UnityEngine.Random.Range(0, tipsSet.Length)].Replace("\\n","\n");
    }

    /// <summary>
    /// 开始加载场景
    /// </summary>
    /// <returns></returns>
    void Start()
    {
        // currentLoadIndex is 0 here, so this loads the first scene; every later scene is started
        // from Update.
        LoadScene(LevelLoaderManager.sceneSequence[currentLoadIndex]);

        TipsPictureIndex = UnityEngine.Random.Range(0, tipsPictureCount);

        // Registered after the initial values are set; OnDestroy removes the same source.
        BindingManager.Instance.AddSource(this, "GameLevelLoader");
    }

    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }
    
    /// <summary>
    /// 处理下一场景如何显示给用户
    /// </summary>
    void Update()
    {
        // Nothing to track until DoLoadScene has passed its first yield and stored the operation.
        if (async == null)
        {
            return;
        }
        // Finished scenes count as whole units: with 3 scenes, the second at raw 0.5 gives (0.5 +
        // 1) / 3 = 0.5. The clamp's lower bound is the current Progress, so the bar never moves
        // back, and its upper bound is 1.
        float total = LevelLoaderManager.sceneSequence.Length;
        //计算进度
        float val = (async.progress + currentLoadIndex) / total;
        //最后会跳变
        Progress = Mathf.Clamp(val + offset, Progress, 1);
        // Unity holds a load with activation disabled at 0.9, so this marks the scene's data as
        // ready.
        almostDone = async.progress >= 0.9f;
        if (almostDone && sceneActivation)
        {
            async.allowSceneActivation = true;
        }
        //是否成功加载
        if (async.isDone)
        {
            // Cleared before advancing so Update idles while the next DoLoadScene waits out its
            // end-of-frame yield.
            async = null;
            currentLoadIndex++;
            if (currentLoadIndex >= LevelLoaderManager.sceneSequence.Length)
            {
                // Last scene finished: the panel is removed, the bar is set full and SceneLoadDone
                // tells waiting code that the whole sequence is in.
                Destroy(loadingPanel);
                Progress = 1f;
                SceneLoadDone = true;
            }
            else
            {
                StartCoroutine(DoLoadScene(LevelLoaderManager.sceneSequence[currentLoadIndex]));
            }
        }

        // Recomputed from the backing field each frame and truncated; e.g. 0.557 becomes 55.
        ProgressPercent = (int)(progress * 100);
    }
    /// <summary>
    /// 开始加载场景
    /// </summary>
    /// <param name="sceneName"></param>
    /// <returns></returns>
    IEnumerator DoLoadScene(string sceneName)
    {
        ProgressPercent = (int)(progress * 100);

        // The load starts after this frame has rendered. It is additive, so the loader scene and
        // earlier scenes stay loaded, and activation is held back until Update allows it at 0.9.
        yield return new WaitForEndOfFrame();
        //降低当前场景的优先级
        Application.backgroundLoadingPriority = ThreadPriority.High;
        //异步加载场景资源
        async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        //不显示
        async.allowSceneActivation = false;
        //返回系统处理
        yield return async;
    }

    /// <summary>
    /// 加载场景
    /// </summary>
    /// <param name="sceneName">场景名</param>
    private void LoadScene(string sceneName)
    {
        // Resets the bar only for the first scene; later scenes go straight to DoLoadScene so the
        // accumulated value is kept.
        Progress = 0;
        StartCoroutine(DoLoadScene(sceneName));
    }
}
