/*
 * Scene singleton holding the score as a bindable property. Awake sets the instance and Start
 * registers it with the binding manager under BindName. The static accessor searches the scene
 * when used before Awake or after OnDisable has cleared it.
 */
using UnityEngine;
using Dravetix.DataBinding;

public class InGameManager : BindableMonoBehaviour
{
    const string BindName = "InGameManager";

    /// <summary>
    /// 分数属性
    /// </summary>
    private int score;

    //单例
    private static InGameManager instance;

    public int Score
    {
        get
        {
            return score;
        }
        set
        {
            SetProperty(ref score, value, "Score");
        }
    }

    /// <summary>
    /// Returns null, after a log message, when the scene has no instance.
    /// </summary>
    public static InGameManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(InGameManager)) as InGameManager;
                if (!instance)
                {
                    Debug.Log("Can not find InGameManager instance");
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        // Cleared on disable so a later access searches again instead of keeping a disabled
        // object.
        instance = null;
    }

    void Start()
    {
        BindingManager.Instance.AddSource(this, BindName);
    }

    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }

    // 加分
    [ContextMenu("AddTestA")]
    void AddScoreA()
    {
        Score++;
    }

    [ContextMenu("AddTestB")]
    void AddScoreB()
    {
        // Reaches the same result as AddScoreA by another path: the field is written directly and
        // the change is raised by hand rather than through SetProperty.
        score++;
        NotifyPropertyChanged("Score");
    }
}
