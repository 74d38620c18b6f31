/*
 * Sets up one round. At Start it picks the enemy table whose level range holds the player's level
 * and turns its weights into cumulative probabilities. It then places the player's hole and then
 * enemyCount enemy holes, each at a spawn point drawn without repetition, and registers each hole
 * with the score view. Names and avatars come from pools drawn without replacement, and the
 * player's own name and avatar are taken out before any enemy draws. When a tornado prefab is set,
 * a coroutine spawns batches of tornadoes until the round timer reports game over.
 */
using Dravetix.ColorRoad;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlackHoleCreater : MonoBehaviour
{
    [System.Serializable]
    public class EnemyConfig
    {
        public GameObject prefab; // 敌人的预制体
        public float weight;      // 孵化的权重
        /// <summary>
        /// Start fills this as a cumulative upper bound, so the last entry of a table ends at 1 (up
        /// to float rounding). CreateEnemies picks the first entry whose bound is at least a
        /// uniform draw.
        /// </summary>
        internal float propability; // 计算好的在0-1区间的概率值
    }

    [System.Serializable]
    public class SpawnWeightConfig
    {
        /// <summary>
        /// Both bounds are inclusive, and Start uses the first entry in list order whose range
        /// contains the player level.
        /// </summary>
        public int levelMin; // 等级最小值
        public int levelMax; // 等级最大值
        public EnemyConfig[] enemyConfig; // 对应的敌人配置
    }

    /// <summary>
    /// 龙卷风的个数
    /// </summary>
    private const int TornadoCount = 3;

    /// <summary>
    /// 龙卷风孵化的范围
    /// </summary>
    private const float TornadoSpawnRange = 130f;
    
    /// <summary>
    /// 每隔一段时间孵化龙卷风 => 浮动值
    /// </summary>
    public float tornadoSpawnTime = default;

    /// <summary>
    /// 角色的Y坐标
    /// </summary>
    public float positionYRaise;

    /// <summary>
    /// 敌人的数量
    /// </summary>
    public int enemyCount;

    /// <summary>
    /// 玩家的预制体
    /// </summary>
    public GameObject playerPrefab;

    /// <summary>
    /// 龙卷风预制体
    /// </summary>
    public GameObject tornadoPrefab;

    /// <summary>
    /// 敌人配置
    /// </summary>
    public List<SpawnWeightConfig> enemySpawnConfig;

    /// <summary>
    /// 确认所有黑洞的位置
    /// </summary>
    public Transform[] createPositions = default;

    public RoundTimer roundTimer = default;

    public bool solo;

    /// <summary>
    /// 所有旗头信息
    /// </summary>
    public List<string> allFlagHeadName = default;

    //敌人名字列表
    private List<string> nameDataList = default;

    /// <summary>
    /// Spawn point set by the most recent GetRandomIndex call; the create methods take X and Z from
    /// it and Y from positionYRaise.
    /// </summary>
    private Transform createPosition;

    private int Id;

    /// <summary>
    /// Last index of the part of createPositions not yet handed out; each GetRandomIndex call
    /// lowers it by one.
    /// </summary>
    private int endIndex;

    private List<EnemyConfig> enemyPrefabs = null;

    // 可用Avatar候选者，必须保证能履行全部的Avatar
    private List<string> validAvatarContainer = null;

    // 正在随机的容器
    private List<string> randomAvatarContainer = null;

    void Start()
    {
        GameDataSet.Instance.Init();
        var source = GameDataSet.Instance.nameDataList;
        nameDataList = new List<string>();
        if (source != null)
        {
            nameDataList.AddRange(source);
        }
        // Each hole uses up one spawn point, so createPositions needs at least enemyCount + 1
        // entries.
        endIndex = createPositions.Length - 1;
        Id = 1;
        // Without a player message the level counts as 1 when choosing the enemy table.
        var playerLevel = PlayerCharacter.Instance.PlayerMsg != null
            ? PlayerCharacter.Instance.PlayerMsg.Level
            : 1;
        var args = this.enemySpawnConfig.Find(x => 
            playerLevel >= x.levelMin 
            && playerLevel <= x.levelMax);
        enemyPrefabs = new List<EnemyConfig>();
        float totalWeight = 0;

        foreach (var item in args.enemyConfig)
        {
            enemyPrefabs.Add(item);
            totalWeight += item.weight;
        }

        // Example: weights 2, 1 and 1 give a total of 4 and bounds 0.5, 0.75 and 1.0.
        float cache = 0;
        foreach (var ins in enemyPrefabs)
        {
            ins.propability = cache + ins.weight / totalWeight;
            cache = ins.propability;
        }

        // Both lists start with every avatar asset name. validAvatarContainer is the refill source
        // and randomAvatarContainer is the pool drawn from.
        validAvatarContainer = new List<string>();
        randomAvatarContainer = new List<string>();
        foreach (var item in GameDataSet.Instance.avatarDataDictionary)
        {
            validAvatarContainer.Add(item.Value.InGameAssetName);
            randomAvatarContainer.Add(item.Value.InGameAssetName);
        }
        // The player goes first, so it takes the first spawn point and its avatar and name leave
        // the pools before CreateEnemies draws.
        CreatePlayerBlackHole(GetRandomIndex());
        CreateEnemies();

        if(tornadoPrefab != null)
            StartCoroutine(SpawnTornado());
    }

    // 每隔一段时间孵化一次龙卷风
    IEnumerator SpawnTornado()
    {
        // 每隔一段时间生成一个
        while(true)
        {
            // 当时间到头的时候，结束孵化
            if(roundTimer.isGameOver) break;

            // The game-over check is repeated after the wait, so no batch spawns if the round
            // ended during it.
            yield return new WaitForSeconds(tornadoSpawnTime);
            if(roundTimer.isGameOver) break;
            // 每次孵化多于一个
            for(int i=0;i<TornadoCount;i++)
            {
                // 最高度
                var height = createPositions[0].position.y;
                // 孵化位置算出来
                var pos = Random.insideUnitSphere * TornadoSpawnRange;
                // insideUnitSphere * 130 gives a point within 130 units of world origin; replacing
                // Y keeps the horizontal offset within that range. Y comes from
                // createPositions[0], which after GetRandomIndex's swaps is whichever point ended
                // up first.
                pos.y = height;
                // 孵化出来
                GameObject tornado = Instantiate(tornadoPrefab, pos, Quaternion.identity);
                // 随机生成初始等级
                tornado.GetComponent<Tornado>().startLevel = Random.Range(1,10);
            }
        }
    }

    private string GetRandomAvatar()
    {
        // Refills only once every avatar has been handed out, so repeats begin after a full cycle;
        // the player's avatar stays out of the first round and of refills.
        if (randomAvatarContainer.Count == 0)
        {
            randomAvatarContainer.AddRange(validAvatarContainer);
        }
        var index = UnityEngine.Random.Range(0, randomAvatarContainer.Count);
        var result = randomAvatarContainer[index];
        // Removing the drawn name keeps it from coming up again before the next refill.
        randomAvatarContainer.RemoveAt(index);
        return result;
    }

    /// <summary>
    /// For each enemy, takes a pooled name, the head icon and flag state at the same index i in
    /// VirtualHeadController's list, a weighted prefab and a fresh spawn point. It then builds the
    /// hole and adds it to the score view as a non-player entry.
    /// </summary>
    public void CreateEnemies()
    {
        for (int i = 0; i < enemyCount; i++)
        {
            string name = GetRandomName();
            string headIcon = null;
            bool isFlagHead=false;

            headIcon = GetRandomHeadIcon(i);
            isFlagHead = VerifyIconIsFlagHead(i);

            //敌人头上的图案要随机生成
            var rv = Random.Range(0f, 1f);
            // With bounds 0.5, 0.75 and 1.0, a draw of 0.8 skips the first two entries and picks
            // the third.
            var args = enemyPrefabs.Find(x => rv <= x.propability);
            CreateEnemyBlackHole(GetRandomIndex(), args.prefab, name, headIcon, isFlagHead);
            ScoreViewModel.Instance.AddBalckHoleInfo(name, headIcon, isFlagHead, 1, 0, 1, false);
        }
    }

    private void CreatePlayerBlackHole(int index)
    {
        Vector3 position = new Vector3(createPosition.position.x, positionYRaise, createPosition.position.z);
        GameObject player = Instantiate(playerPrefab, position, Quaternion.identity);
        PlayerController playerController = player.GetComponent<PlayerController>();
        playerController.playerName = PlayerCharacter.Instance.PlayerName;

        var msg = GameDataSet.Instance.GetAvatarData(PlayerCharacter.Instance.CurrentAvatar);
        // The player's avatar leaves both lists, so no enemy gets it, even after GetRandomAvatar
        // refills from validAvatarContainer.
        validAvatarContainer.Remove(msg.InGameAssetName);
        randomAvatarContainer.Remove(msg.InGameAssetName);
        playerController.InstantiateBlackHoleAvatar(msg);

        playerController.isPlayer = true;

        roundTimer.uiCamera = playerController.uiCamera;
        GameMenuViewModel.Instance.uiCamera = playerController.uiCamera;

        // The position monitor centres on the player only outside solo mode.
        if (!solo) EnemyPositionMonitor.Instance.centerTarget = playerController.transform;
        // 随机初始朝向
        int rt = Random.Range(0, 4);
        // rt is 0 to 3, giving a yaw of 0, 90, 180 or 270 degrees.
        playerController.transform.rotation = Quaternion.Euler(0, rt * 90, 0);

        //获取黑洞头部图标，用于OnScreenInfo
        string headIconName = PlayerCharacter.Instance.PlayerMsg != null ? PlayerCharacter.Instance.PlayerMsg.FlagName : null;

        //获取该黑洞是否为旗头
        bool isFlagHead = allFlagHeadName.Contains(headIconName);

        //为玩家记分面板单独放行实现
        ScoreViewModel.Instance.SetPlayerInfo(PlayerCharacter.Instance.PlayerName, headIconName, isFlagHead, 1, 0);

        // The same score entry is also added to the shared list, flagged true as the player,
        // unlike the enemies' false.
        ScoreViewModel.Instance.AddBalckHoleInfo(PlayerCharacter.Instance.PlayerName, headIconName, isFlagHead, 1, 0, 1, true);
        playerController.headIcon = headIconName;
        playerController.isFlagHead = isFlagHead;

        //为玩家小地图黑洞显示单独放行实现
        FollowBlackHoleMenuViewModel.Instance.AddPlayerBalckHoleInfo(PlayerCharacter.Instance.PlayerName, PlayerCharacter.Instance.Level, GetIconBgName(), GetStarCount());

        // Removing the player's name keeps enemies from drawing it; only its first occurrence is
        // removed.
        int enemyNameIndex = nameDataList.IndexOf(playerController.playerName);
        if (enemyNameIndex != -1)
        {
            nameDataList.RemoveAt(enemyNameIndex);
        }

        //final game result uses it to get player score
        ScoreViewModel.Instance.player = playerController;
        player.transform.SetParent(LevelItemManager.Instance.transform);
    }

    /// <summary>
    /// Integer division groups levels in threes: levels 1–3 give the first name, 4–6 the second,
    /// and so on up to 13–15 for the fifth. Level 16 and above gives null.
    /// </summary>
    private string GetIconBgName(bool isPlayer=true)
    {
        if (!isPlayer) return null;

        switch ((PlayerCharacter.Instance.Level-1)/3)
        {
            case 0:
                return "ICON_dengji_01";
            case 1:
                return "ICON_dengji_02";
            case 2:
                return "ICON_dengji_03";
            case 3:
                return "ICON_dengji_04";
            case 4:
                return "ICON_dengji_05";
            default:
                return null;
        }
    }

    /// <summary>
    /// Cycles 0, 1, 2 within each group of three levels; for example level 4 gives 0, 5 gives 1 and
    /// 6 gives 2.
    /// </summary>
    private int GetStarCount(bool isPlayer=true)
    {
        if (!isPlayer) return -1;

        return (PlayerCharacter.Instance.Level-1) % 3;
    }
    
    /// <summary>
    /// Placed like the player at createPosition and positionYRaise; its avatar comes from the
    /// shared avatar pool.
    /// </summary>
    private void CreateEnemyBlackHole(int index, GameObject prefab, string enemyName, string headIcon, bool isFlagHead=false)
    {
        Vector3 position = new Vector3(createPosition.position.x, positionYRaise, createPosition.position.z);
        GameObject enemy = Instantiate(prefab, position, Quaternion.identity);
        BaseRobot robot = enemy.GetComponent<BaseRobot>();
        robot.playerName = enemyName;
        robot.headIcon = headIcon;
        robot.isFlagHead = isFlagHead;
        //设置敌人黑洞账号个人信息
        robot.InstantiateBlackHoleAvatar(GetRandomAvatar());

        enemy.transform.SetParent(LevelItemManager.Instance.transform);
    }

    /// <summary>
    /// A partial Fisher–Yates shuffle: the chosen point swaps with the last unused slot and the
    /// unused range shrinks, so no point is handed out twice. Example: with 4 points and endIndex
    /// 3, a draw of 1 swaps slots 1 and 3, sets createPosition to the former slot 1 and leaves
    /// endIndex 2. The returned index now holds the swapped-in point.
    /// </summary>
    private int GetRandomIndex()
    {
        int index = Random.Range(0, endIndex+1);
        Transform temp = createPositions[index];
        createPositions[index] = createPositions[endIndex];
        createPositions[endIndex] = temp;
        createPosition = temp;
        endIndex -= 1;
        return index;
    }

    private string GetRandomName()
    {
        // Rivals past the end of the name list get the fallback name.
        if (nameDataList == null || nameDataList.Count == 0)
        {
            return "Debug Name";
        }

        // Drawn without replacement, so no two enemies share a name until the list runs out.
        int index = Random.Range(0, nameDataList.Count);
        string enemyName = nameDataList[index];
        nameDataList.RemoveAt(index);

        return enemyName;
    }

    //get random head icon for enemy
    private string GetRandomHeadIcon(int index)
    {
        // The enemy's loop index selects the icon, so the icon list order decides which enemy gets
        // which icon. Indexes past the end get no icon.
        var headIcons = VirtualHeadController.Instance.randomVirtualList;
        if (headIcons == null) return null;
        if (index > headIcons.Count - 1)
        {
            return null;
        }

        return headIcons[index].iconName;
    }

    private bool VerifyIconIsFlagHead(int index)
    {
        // Reads the same list and index as GetRandomHeadIcon, so icon and flag state stay paired.
        // A missing list or entry logs an error and counts as not a flag head.
        var headIcons = VirtualHeadController.Instance.randomVirtualList;
        if (headIcons == null)
        {
            Debug.LogError("Check Random Head Icon");
            return false;
        }

        if (index > headIcons.Count - 1)
        {
            Debug.LogError("Check Random Head Icon");
            return false;
        }

        return headIcons[index].isFlagIcon;
    }

    private void setAvatar()
    { 
    
    }
}
