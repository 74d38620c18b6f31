/*
 * Drives the loading-screen scene. It picks a random tip and tip picture, reads the target scene
 * from GameDataManager and loads it asynchronously with activation held back. Each frame, Update
 * turns the load progress into bindable Progress and ProgressPercent. Once the load reaches 0.9,
 * Update activates the scene itself when sceneActivation is set; otherwise ActivateScene must be
 * called. The object registers as the "SceneLoader" binding source in Start and removes itself in
 * OnDestroy.
 */
using Dravetix.DataBinding;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : BindableMonoBehaviour
{
	// 小提示列表
	public string[] tipsSet = new string[]{
		"地面上的东西都能吃哦",
		"迅速的吞食一切才能最终制霸",
        "吞食掉对手能获得跟多的分"
    };
    // Tips 图片数量
    public int tipsPictureCount = 4;

	// 场景加载器
	private AsyncOperation async;
	// 激活场景
	public bool sceneActivation = true;
	/// <summary>
	/// Set once async.progress reaches 0.9, where Unity holds a load whose activation is not yet
	/// allowed.
	/// </summary>
	private bool almostDone = false;

    // 偏移量
    public float offset = 0.1f;

    /// <summary>
    /// 当前加载进度
    /// </summary>
    private float progress = 0.0f;

    /// <summary>
    /// 加载提示
    /// </summary>
    private string tipsText;

    /// <summary>
    /// 小提示随机图片序号
    /// </summary>
    private int tipsPictureIndex = 0;

	/// <summary>
    /// 加载进度百分比
    /// </summary>
    private int progressPercent = 0;

	/// <summary>
    /// 加载进度百分比
    /// </summary>
    public int ProgressPercent
    {
		get { return progressPercent; }
		set
		{
			SetProperty(ref progressPercent, value, "ProgressPercent");
		}
    }

	/// <summary>
    /// 小提示随机图片序号
    /// </summary>
    public int TipsPictureIndex
    {
		get { return tipsPictureIndex; }
		set
		{
			SetProperty(ref tipsPictureIndex, value, "TipsPictureIndex");
		}
    }

	/// <summary>
    /// 加载提示
    /// </summary>
    public string TipsText
    {
		get { return tipsText; }
		set
		{
			SetProperty(ref tipsText, value, "TipsText");
		}
    }

    /// <summary>
    /// 当前加载进度
    /// </summary>
    public float Progress
    {
		get { return progress; }
		set
		{
			SetProperty(ref progress, value, "Progress");
		}
    }


	/// <summary>
	/// 是否马上完成
	/// </summary>
    public bool AlmostDone
    {
        get { return almostDone; }
    }

    void Awake()
    {
        // 进度先设为 0.01
        progress = 0.01f;
        // Awake writes the fields directly, so no change is announced; the binding source is only
        // registered in Start.
        progressPercent = (int)(progress * 100);
        // 把游戏时间尺度设置为1 防止再前一个场景设置了时间尺度后没还原
        Time.timeScale = 1;
        // 释放其他无用的资源
        Resources.UnloadUnusedAssets();
        // GC释放一些内存
		System.GC.Collect();
		// 随机小提示
		TipsText = tipsSet[Random.Range(0, tipsSet.Length)].Replace("\\n", "\n");
	}

    // Use this for initialization
    void Start()
    {
        GameDataManager gameDataGameObject = GameDataManager.GetInstance();

        // With no GameDataManager or an empty NextSceneName, nothing loads and the screen keeps
        // its starting values.
        if (gameDataGameObject && !string.IsNullOrEmpty(gameDataGameObject.NextSceneName))
            LoadScene(gameDataGameObject.NextSceneName);

        TipsPictureIndex = Random.Range(0, tipsPictureCount);

        BindingManager.Instance.AddSource(this, "SceneLoader");
    }

	void OnDestroy()
	{
        BindingManager.Instance.RemoveSource(this);
	}

	// Update is called once per frame
    void Update()
    {
        // Nothing moves until loading starts. After that, for example, async.progress 0.5 plus
        // offset 0.1 shows 0.6; the lower bound is the current Progress, so the bar never moves
        // back, and it is capped at 1.
        if (async == null)
            return;

        // 实际进度 + 假进度 数值范围为0 - 1
        Progress = Mathf.Clamp(async.progress + offset, Progress, 1.0f);
		almostDone = async.progress >= 0.9f;

        if (almostDone && sceneActivation)
        {
            // Allows activation and jumps the bar straight to full.
            async.allowSceneActivation = true;
            Progress = 1.0f;
        }

        // Dropping async stops later updates; ProgressPercent is still refreshed this frame.
        if (async.isDone)
            async = null;

        ProgressPercent = (int)(progress * 100);
    }

    /// <summary>
    /// 记载场景的协程方法
    /// <param name="sceneName">场景名</param>
    /// </summary>
    IEnumerator DoLoadScene(string sceneName)
    {
        //把进度置为0
        Progress = 0f;
        ProgressPercent = (int)(progress * 100);
		// Loading starts only after the current frame ends.
		yield return new WaitForEndOfFrame();

        //在子线程做异步加载 由于场景不大 我们设置线程优先级高 加速加载
        Application.backgroundLoadingPriority = ThreadPriority.High;
		
		//进行异步加载
        async = SceneManager.LoadSceneAsync(sceneName);

        //禁止加载即加载完不进入
        async.allowSceneActivation = false;

        // Yielding on the operation keeps the coroutine alive until the load finishes, which
        // cannot happen while activation is held back.
        yield return async;
    }

    /// <summary>
    /// 加载场景的公开方法
    /// <param name="sceneName">场景名</param>
    /// </summary>
    void LoadScene(string sceneName)
    {
        StartCoroutine(DoLoadScene(sceneName));
    }

    /// <summary>
    /// 激活场景的公开方法
    /// </summary>
    public void ActivateScene()
    {
        //注意判空
        if (async == null)
        {
            Debug.Log("Null async object");
            return;
        }

        // Needed when sceneActivation is false, because Update then never allows activation
        // itself.
        async.allowSceneActivation = true;
	}
}
