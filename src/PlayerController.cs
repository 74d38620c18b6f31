/*
 * Runs one hole that the joystick steers, that grows level by level as it gains experience, and
 * that dies and later revives. Start wires the sensor events and caches the collider radius. It
 * then applies power-ups before level setup, because InitilizeLevelInfo reads initLevel, initSpeed
 * and initCameraUpRate, and finally registers the hole with LevelItemManager. Each frame Update
 * waits for the menu to be ready and for the round to be running. It then handles the score text
 * timers, movement, and the revive countdown. The eating rules in the trigger handlers call ExpUp,
 * ItemDie and the reward getters defined here.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Dravetix.DataBinding;
using Dravetix.ColorRoad;
using UnityEngine.SceneManagement;

public partial class PlayerController : MonoBehaviour, IHole,IEatableTarget,IItemsDataInfo
{    
    /// <summary>
    /// One hit buffer shared by every instance. A sphere cast can report at most 5 wall hits per
    /// move.
    /// </summary>
    private static RaycastHit[] translationRaycasts = new RaycastHit[5];

	#region Data Members

    [Tag]
    public string[] targetTags;

	/// <summary>
	/// Speed gained per second while input is held, capped at moveSpeed. Speed drops straight to 0
	/// when input stops.
	/// </summary>
	public float acceleration;
    public int defaultLayer;
    /// <summary>
    /// An adsorbed item's collider is moved to this layer, so the stay handler does not try to
    /// adsorb it again.
    /// </summary>
    public int targetLayer;
    /// <summary>
    /// World Y the hole is put back to on revive.
    /// </summary>
    public float repairPositionY;
    public float moveSpeed;
    /// <summary>
    /// Seconds a dead hole waits before ItemRevive runs from OnUpdate.
    /// </summary>
    public float deadTime;
    public SensorController targetSensor;
    public GameObject blackHolePic;
    public GameObject currentCamera;
    public GameObject uiCamera;
    public Image expImage;
    public GameObject directionFlag;
    public ParticleSystem levelUpEffect;
    public GameObject avatarObj;
    public Transform medalPivot;
    public Animator scoreAnimator;
    public float scoreTextShowTime;
    public Transform pipe;

    internal string playerName;
    internal string headIcon;
    internal bool isFlagHead;
    internal bool isPlayer;

    /// <summary>
    /// Statistics counts keyed "BeEaten", "EatTornado", "EatAI" or "Item_&lt;exp&gt;". It is
    /// recreated in InitilizeLevelInfo, so it must not be read before Start.
    /// </summary>
    internal Dictionary<string, int> eatTargets;
    protected RoundTimer roundTimer;

    protected Collider[] colliderComponentsInThisObject;
    protected float deadTimer;
    protected MeshRenderer[] meshRender;

    protected HoleItemData holeItemData;
    /// <summary>
    /// Total exp gained so far. It is not reset on level-up, so it is compared against each level's
    /// cumulative ExpData threshold.
    /// </summary>
    protected int blackHoleCurrentExp;
    protected int currentLevel;
    protected bool isDead;
    protected float holeSize;
    /// <summary>
    /// Collider radius as authored in the scene. The live radius is always this times the current
    /// level's HoleScale.
    /// </summary>
    protected float originalHoleSize;
    protected SphereCollider holeCollider;
    protected bool holeLocked;
    /// <summary>
    /// ExpData of the level just left. It is the lower bound of the exp bar's range.
    /// </summary>
    protected int levelInitExp;
    protected LevelMode levelMode;

    private Vector3 direction;
    private Vector3 previousPos;
    private string killerName;
    private AnimatorStateInfo animatorInfo;
    private float animatorTimer;
    private bool animationIsPlaying;
    private float scoreTextShowTimer;
    private bool isScoreTextShow;
    private float currentSpeed;
    private int comboNumber;
    private float lastComboTime;
    /// <summary>
    /// Kills less than this many seconds apart extend the combo, and a longer gap restarts it at 1.
    /// </summary>
    private static float ComboTime = 5f;
    /// <summary>
    /// The combo is capped at 6, matching the six ComboKill format strings that are indexed by
    /// comboNumber - 1.
    /// </summary>
    private static int MaxComboNumber = 6;
    private static string[] ComboKill = new string[]
    {
        "吞食对手! +{0}分",
        "双杀对手! +{0}分",
        "三杀对手! +{0}分",
        "四杀对手! +{0}分",
        "五杀对手! +{0}分",
        "超神杀戮! +{0}分",
    };

    //For Increment properties //
    private int initLevel;
    /// <summary>
    /// Power-up floors set in InitilizePowerUp. They stay 0 without power-ups, so every Mathf.Max
    /// with them falls back to level data.
    /// </summary>
    private float initCameraUpRate;
    private float initSpeed;
    internal bool protectInAdsorbedState;
    /// <summary>
    /// The player hole's UI camera, found once through ScoreViewModel and then cached.
    /// </summary>
    private Transform playerCamera;
	#endregion	

    public bool IsDead
    {
        get
        {
            return isDead;
        }
    }

    public Vector3 TargetPosition
    {
        get
        {
            return transform.position;
        }
    }

    /// <summary>
    /// Other holes read this when deciding whether to eat: the centres must be closer than this
    /// hole's size minus theirs.
    /// </summary>
    public float HoleSize
    {
        get
        {
            return holeSize;
        }
    }
	
	#region Start
    
	private void Start()
	{
        levelMode = LevelItemManager.Instance.LevelMode;
        targetSensor.TriggerEnter += targetSensor_TriggerEnter;
        targetSensor.TriggerExit += targetSensor_TriggerExit;
        targetSensor.TriggerStay += targetSensor_TriggerStay;

		holeCollider = GetComponent<SphereCollider>();
        // Read before InitilizeLevelInfo rescales the radius, so originalHoleSize keeps the
        // unscaled value.
        holeSize = holeCollider.radius;
        originalHoleSize = holeSize;

        GameInput.Instance.Joysticker = GameInput.JoystickerMode.Floating;
        roundTimer = FindObjectOfType<RoundTimer>();
        // Includes child colliders. ItemDie and ItemRevive toggle exactly this set.
        colliderComponentsInThisObject = gameObject.GetComponentsInChildren<Collider>();
        isDead = false;
        deadTimer = 0;
        meshRender = GetComponentsInChildren<MeshRenderer>();
        if(scoreAnimator != null)
        {
            animatorInfo = scoreAnimator.GetCurrentAnimatorStateInfo(0);
        }
        animatorTimer = 0;
        animationIsPlaying = false;
        isScoreTextShow = false;
        scoreTextShowTimer = 0;
        // Order matters: power-ups fill the init fields that level setup reads, and registration
        // comes last.
        InitilizePowerUp();
        InitilizeLevelInfo();
        OnStart();
	}

    /// <summary>
    /// Starts at level 1, or at level 3 with ScaleUp. It sizes the picture, pipe and collider from
    /// that level's HoleScale and picks the larger of level speed and power-up speed. The camera
    /// offset is added along (0,1,-1) to its scene position, by the larger of the summed power-up
    /// rate and this level's rate.
    /// </summary>
    protected virtual void InitilizeLevelInfo()
    {
        currentLevel = Mathf.Max(1, initLevel);
        expImage.fillAmount = 0;
        levelUpEffect.Stop();
        holeItemData = GameDataSet.Instance.GetHoleData(currentLevel,levelMode);
        blackHolePic.transform.localScale = holeItemData.HoleScale * Vector3.one;
        // The pipe is kept at 0.67 of the hole picture's scale. The same ratio is reapplied on
        // level-up and revive.
        pipe.transform.localScale = blackHolePic.transform.localScale * 0.67f;
        holeSize = originalHoleSize * holeItemData.HoleScale;
        holeCollider.radius = holeSize;
        moveSpeed = Mathf.Max(holeItemData.MoveSpeed, initSpeed);
        eatTargets = new Dictionary<string, int>();
        if(currentCamera != null)
            currentCamera.transform.localPosition += new Vector3(0, 1, -1) * Mathf.Max(initCameraUpRate, holeItemData.CameraUpRate);
    }

    /// <summary>
    /// Only the player uses power-ups. They are read from the global controller and then cleared,
    /// so each set applies to a single Start.
    /// </summary>
    private void InitilizePowerUp()
    {
        if(isPlayer == false)
        {
            return;
        }
        Dictionary<PowerUpType, PowerUpConfig> powerUpItems = PlayerPowerUpController.Instance.GetAllPowerUp();
        if (powerUpItems == null)
        {
            return;
        }
        // SpeedUp gives the level-3 move speed from the start, and ExpUp keeps it as a floor through
        // Mathf.Max.
        var data = GameDataSet.Instance.GetHoleData(3, levelMode);
        foreach (var item in powerUpItems)
        {
            switch (item.Key)
            {
                case PowerUpType.ScaleUp:
                    initLevel = 3;
                    // Sums CameraUpRate for levels 1 to 3, for example 0.5+0.5+1 = 2. This is the
                    // camera shift a hole would have accumulated climbing to level 3, and ExpUp
                    // then skips adding rates until level 4.
                    for (int i = 1; i < initLevel + 1; i++)
                    {
                        var levelData = GameDataSet.Instance.GetHoleData(i, levelMode);
                        initCameraUpRate += levelData.CameraUpRate;
                    }
                break;
                case PowerUpType.SpeedUp:
                    initSpeed = data.MoveSpeed;
                break;
            }
        }
        PlayerPowerUpController.Instance.ClearAllPowerUp();
    }

    protected virtual void OnStart()
    {
        LevelItemManager.Instance.RegisterHole(this);
    }

    /// <summary>
    /// Returns early before the round starts or after game over. Movement runs before the death
    /// check, and the revive countdown runs only while isDead is set.
    /// </summary>
    protected virtual void OnUpdate()
    {
        if (roundTimer.isStart == false)
            return;

        if (roundTimer.isGameOver == true)
            return;

        if(isScoreTextShow == true)
        {
            scoreTextShowTimer += Time.deltaTime;
            if(scoreTextShowTimer >= scoreTextShowTime)
            {
                // The text is reset to "0" before hiding, so the next show does not flash the
                // previous score.
                FollowBlackHoleMenuViewModel.Instance.ShowScoreTextInfo("0");
                FollowBlackHoleMenuViewModel.Instance.HideScoreTextInfo();
                isScoreTextShow = false;
                scoreTextShowTimer = 0;
            }
        }

        if (animationIsPlaying)
        {
            animatorTimer += Time.deltaTime;
            // FinishEatCallBack sets ScoreUp to 1; here it returns to 0 after 0.2 seconds.
            if (animatorTimer >= 0.2f)
            {
                if(scoreAnimator)
                    scoreAnimator.SetInteger("ScoreUp", 0);
                animatorTimer = 0;
                animationIsPlaying = false;
            }
        }

   
        // Input is taken relative to the hole's own right and forward axes, not world axes.
        Vector3 targetVectorH = GameInput.Instance.GetButtonRaw(GameInput.VirtualButton.Horizontal) * transform.right;
        Vector3 targetVectorV = GameInput.Instance.GetButtonRaw(GameInput.VirtualButton.Vertical) * transform.forward;

        direction = (targetVectorH  + targetVectorV).normalized;
        // Y is zeroed after normalizing, so a tilted transform can give a direction shorter than
        // 1.
        direction.y = 0;
        
        if(direction.sqrMagnitude > 0)
        {
            // The flag faces opposite to the direction of travel.
            directionFlag.transform.forward = -direction;
            // For example, acceleration 10 at 0.02 s per frame adds 0.2 each frame and reaches a
            // moveSpeed of 5 after 25 frames.
            currentSpeed = Mathf.Min(moveSpeed, currentSpeed + acceleration * Time.deltaTime);
            UpdateMotion(direction);
        }
        else
        {
            currentSpeed = 0;
        }

        if (isDead == false)
            return;

        // Shows whole seconds left. With deadTime 3 and deadTimer 1.4 it shows 3 - 1 = 2.
        GameMenuViewModel.Instance.UpdateDeathTime((int)deadTime - (int)deadTimer);
        deadTimer += Time.deltaTime;
        if (deadTimer >= deadTime)
        {
            GameMenuViewModel.Instance.HideDeathMenu();
            ItemRevive();
            deadTimer = 0;
        }
    }

	private void Update()
	{
        // Stays false until the menu is ready. The battle-royale end also sets it false, which
        // freezes every hole.
        if (GameMenuViewModel.Instance.IsReady == false)
            return;

        OnUpdate();
        UpdateEnemyInfo();
	}

    /// <summary>
    /// For non-player holes, copies the player UI camera's yaw onto this hole's UI camera and keeps
    /// its own pitch and roll. Every overhead display then faces the same way as the player's view.
    /// </summary>
    private void UpdateEnemyInfo()
    {
        if (isPlayer == true)
            return;

        if (uiCamera == null)
            return;

        if(playerCamera == null && ScoreViewModel.Instance.player != null)
        {
            playerCamera = ScoreViewModel.Instance.player.uiCamera.transform;
        }

        if (playerCamera == null)
            return;
        //rotation
        Vector3 newRotation = uiCamera.transform.rotation.eulerAngles;
        newRotation.y = playerCamera.rotation.eulerAngles.y;
        uiCamera.transform.rotation = Quaternion.Euler(newRotation);
    }

    /// <summary>
    /// Sweeps a sphere of radius 0.4 × localScale.x against the Wall layer, over the distance the
    /// hole would travel this frame. The translation is projected onto each hit's plane in turn,
    /// which removes the part pointing into a wall, before it is scaled by currentSpeed and
    /// applied.
    /// </summary>
    protected virtual void UpdateMotion(Vector3 direction)
    {
        Vector3 translation = direction * Time.deltaTime;
        Vector3 scale = transform.localScale;
        float scaleFactor = scale.x * 0.4f;
        //Cast to avoid wall //
        int result = Physics.SphereCastNonAlloc(transform.position, scaleFactor, direction, translationRaycasts, translation.magnitude * currentSpeed, LayerMask.GetMask("Wall"));

        //project current translation over the surface the hit //
        if (result > 0)
        {
            for (int i = 0; i < result; i++)
            {
                RaycastHit hit = translationRaycasts[i];
                translation = Vector3.ProjectOnPlane(translation, hit.normal);
            }
        }

        transform.position += translation * currentSpeed;

        //Still cast the ray above the player sphere //
        if (translation.sqrMagnitude > 0 && translation.sqrMagnitude < float.Epsilon && !Physics.Raycast(transform.position, direction, scaleFactor, LayerMask.GetMask("Wall")))
        {
            transform.position += translation * Time.deltaTime * currentSpeed;
        }
    }

    public void SetKillerName(string name)
    {
        killerName = name;
    }

    /// <summary>
    /// Exp given to whoever eats this hole. It comes from the hole's current level data.
    /// </summary>
    public int GetRewardExp()
    {
        return holeItemData.RewardExp;
    }

    public int GetItemLevel()
    {
        return currentLevel;
    }

    public void LockTarget(bool flag)
    {
        holeLocked = flag;
    }

    /// <summary>
    /// A hole can be locked only while it is alive and not already locked. ItemDie clears the lock.
    /// </summary>
    public bool CanLock()
    {
        return isDead == false && holeLocked == false;
    }

    /// <summary>
    /// Returns without adding exp when there is no next-level data. At most one level is gained per
    /// call. Example: with ExpData 100, levelInitExp 40 and exp going from 90 to 120, the hole
    /// reaches the next level, levelInitExp becomes 100, and if the new ExpData is 200 the bar
    /// shows (120-100)/(200-100) = 0.2.
    /// </summary>
    public virtual void ExpUp(int exp)
    {
        int nextLevel = currentLevel + 1;
        HoleItemData nextLevelItem = GameDataSet.Instance.GetHoleData(nextLevel,levelMode);
        if(nextLevelItem == null)
        {
            return;
        }
        // A running level-up effect is stopped first, so a new level-up plays it from the start.
        if(levelUpEffect != null && levelUpEffect.isPlaying)
        {
            levelUpEffect.Stop();
        }
        blackHoleCurrentExp += exp;
        if(blackHoleCurrentExp >= holeItemData.ExpData)
        {
            currentLevel++;
            if (levelUpEffect == null)
                Debug.LogFormat("");
            levelUpEffect.Play();
            blackHolePic.transform.localScale = Vector3.one * nextLevelItem.HoleScale;
            pipe.transform.localScale = blackHolePic.transform.localScale * 0.67f;
            holeSize = originalHoleSize * nextLevelItem.HoleScale;
            holeCollider.radius = holeSize;
            moveSpeed = Mathf.Max(nextLevelItem.MoveSpeed, initSpeed);
            if (currentCamera != null)
            {
                // With ScaleUp, levels up to 3 are already in the initial camera offset, so only
                // levels above 3 move it.
                if(initCameraUpRate == 0 || currentLevel>3)
                    currentCamera.transform.localPosition += new Vector3(0, 1, -1) * nextLevelItem.CameraUpRate;
            }
            // Must run before holeItemData is replaced, because it needs the old level's
            // threshold.
            levelInitExp = holeItemData.ExpData;
            holeItemData = nextLevelItem;
            if (isPlayer)
            {
                GameAudioManager.Instance.PlaySingleAudio("Upgrade");
            }
        }

        // Level 10 is treated as the top, so the bar is shown full.
        if(currentLevel == 10)
        {
            expImage.fillAmount = 1;
        }
        else
        {
            int finalExp = blackHoleCurrentExp - levelInitExp;
            int totalExp = holeItemData.ExpData - levelInitExp;
            expImage.fillAmount = (float) finalExp / (float)totalExp;
        }
    }

    /// <summary>
    /// Disables the colliders cached at Start and hides the picture by zeroing its scale. It also
    /// restarts the death timer that OnUpdate counts toward deadTime. The hole stays registered.
    /// </summary>
    public virtual void ItemDie()
    {
        foreach(Collider item in colliderComponentsInThisObject)
        {
            item.enabled = false;
        }
        blackHolePic.transform.localScale = Vector3.zero;
        isDead = true;
        deadTimer = 0;
        holeLocked = false;
        if(uiCamera != null && uiCamera.activeInHierarchy == true)
        {
            uiCamera.SetActive(false);
        }
    }

    /// <summary>
    /// Restores size and speed from the current holeItemData, so the level kept at death is kept on
    /// revive. Only Y is reset; X and Z stay where the hole died.
    /// </summary>
    public void ItemRevive()
    {
        foreach (Collider item in colliderComponentsInThisObject)
        {
            item.enabled = true;
        }
        blackHolePic.transform.localScale = holeItemData.HoleScale * Vector3.one;
        pipe.transform.localScale = blackHolePic.transform.localScale * 0.67f;
        transform.position = new Vector3(transform.position.x, repairPositionY, transform.position.z);
        isDead = false;
        deadTimer = 0;
        holeSize = originalHoleSize * holeItemData.HoleScale;
        holeCollider.radius = holeSize;
        moveSpeed = Mathf.Max(holeItemData.MoveSpeed, initSpeed);
        //Recover ui Camera//
        if (uiCamera != null && uiCamera.activeInHierarchy == false)
        {
            uiCamera.SetActive(true);
        }
    }

    public void UpdateExpImage()
    {
    }

    /// <summary>
    /// Loads the avatar prefab from Resources under "BlackHoles/BlackHole/" plus the asset name.
    /// The instance is parented to avatarObj, centred, with unit local scale.
    /// </summary>
    public void InstantiateBlackHoleAvatar(AvatarData playerData)
    {
        GameObject resourceObject = Resources.Load<GameObject>("BlackHoles/BlackHole/" + playerData.InGameAssetName);
        GameObject avatar = Instantiate<GameObject>(resourceObject);
        avatar.transform.SetParent(avatarObj.transform);
        avatar.transform.localPosition = Vector3.zero;
        avatar.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Unregisters before Destroy, so LevelItemManager does not keep a reference to a destroyed
    /// hole.
    /// </summary>
    public virtual void Kill()
    {
        LevelItemManager.Instance.UnregisterHole(this);
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Reparents the medal and resets its local transform, so it sits exactly on the pivot.
    /// </summary>
    public void AttachMedal(GameObject medal)
    {
        medal.transform.SetParent(medalPivot);
        medal.transform.localPosition = Vector3.zero;
        medal.transform.localRotation = Quaternion.identity;
        medal.transform.localScale = Vector3.one;
    }
    #endregion
}
