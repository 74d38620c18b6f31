// Plays Unity's part for the scenes of a round: the level loader, the mode scenes and the
// scene-asset scenes, with the prefabs they hold.
using System.Collections.Generic;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using Dravetix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Layer of walls; holes slide along them.</summary>
        public const int WallLayer = 8;
        /// <summary>Layer an item moves to while a hole draws it in.</summary>
        public const int EatenLayer = 9;

        static void RegisterRoundScenes()
        {
            EngineHost.RegisterScene("LevelLoader", BuildLevelLoader);
            EngineHost.RegisterScene("SoloMode", BuildSoloMode);
            foreach (var scene in new[] { "CityAssets1", "CityAssets2", "CityAssets3" })
            {
                EngineHost.RegisterScene(scene, BuildSceneAssets);
            }
            foreach (var avatar in new[] { "Hole1", "Hole2", "Hole3", "Hole4", "Hole5" })
            {
                EngineHost.RegisterPrefab("BlackHoles/BlackHole/" + avatar, go => go.AddComponent<MeshRenderer>());
            }
        }

        public static void BuildLevelLoader()
        {
            var loader = new GameObject("GameLevelLoader").AddComponent<GameLevelLoader>();
            loader.loadingPanel = Child(loader.gameObject, "LoadingPanel");
        }

        /// <summary>The solo round: the hole's creator, the level's managers and the round's screens.</summary>
        public static void BuildSoloMode()
        {
            var ui = RoundUI(out GameMenuViewModel menu);
            var solo = Child(ui, "SoloGameViewModel").AddComponent<SoloGameViewModel>();

            var level = new GameObject("LevelItemManager").AddComponent<LevelItemManager>();
            level.medal = Child(level.gameObject, "Medal");
            level.soloGameVM = solo;
            new GameObject("ItemsDataInfoGetter").AddComponent<ItemsDataInfoGetter>();

            var timer = RoundTimer(menu);
            timer.soloGame = solo;

            var creater = new GameObject("BlackHoleCreater").AddComponent<BlackHoleCreater>();
            creater.solo = true;
            creater.roundTimer = timer;
            creater.playerPrefab = HolePrefab("Player");
            creater.enemySpawnConfig = new List<BlackHoleCreater.SpawnWeightConfig>
            {
                new BlackHoleCreater.SpawnWeightConfig { levelMin = 1, levelMax = 100, enemyConfig = new BlackHoleCreater.EnemyConfig[0] }
            };
            creater.createPositions = new[] { Child(creater.gameObject, "Start").transform };
            creater.allFlagHeadName = new List<string> { "ICON_qizi_1", "ICON_qizi_2", "ICON_qizi_3", "ICON_qizi_4" };
        }

        /// <summary>What every round scene shows: input, the joystick, the round's view models and boxes.</summary>
        static GameObject RoundUI(out GameMenuViewModel menu)
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var input = new GameObject("GameInput");
            var touch = input.AddComponent<TouchInput>();
            var gameInput = input.AddComponent<GameInput>();
            gameInput.touchInput = touch;
            Set(gameInput, "enableInput", true);
            gameInput.inputConfigs = new[]
            {
                new GameInput.InputConfig { input = GameInput.VirtualButton.Horizontal, axisInput = GameInput.AxisInput.Vector, axisName = "Horizontal" },
                new GameInput.InputConfig { input = GameInput.VirtualButton.Vertical, axisInput = GameInput.AxisInput.Vector, axisName = "Vertical" },
            };

            var ui = new GameObject("RoundUI");
            ui.AddComponent<DataContext>();
            menu = Child(ui, "GameMenuViewModel").AddComponent<GameMenuViewModel>();
            menu.readyParticle = Child(menu.gameObject, "Ready").AddComponent<ParticleSystem>();
            menu.deathParticle = Child(menu.gameObject, "Death").AddComponent<ParticleSystem>();
            menu.alarmParticle = Child(menu.gameObject, "Alarm").AddComponent<ParticleSystem>();
            Child(ui, "FollowBlackHoleMenuViewModel").AddComponent<FollowBlackHoleMenuViewModel>();
            Child(ui, "ScoreViewModel").AddComponent<ScoreViewModel>();
            Child(ui, "ToastViewModel").AddComponent<ToastViewModel>();
            Child(ui, "InGameManager").AddComponent<InGameManager>();

            var boxes = Child(ui, "MessageBoxes").AddComponent<MessageBoxManager>();
            Hidden(boxes.gameObject, ScreenPanelsContainer.PauseMessageBox, ScreenPanelsContainer.GameSettlementMenu,
                ScreenPanelsContainer.SoloGameSettlementMenu, ScreenPanelsContainer.RoyaleStatisticMenu,
                ScreenPanelsContainer.InGameSelectPowerUpMessageBox, ScreenPanelsContainer.InGameVirtualFindMessageBox, "ToastMessageBox");

            var joystick = UI(ui, "Joystick").AddComponent<JoystickBinder>();
            joystick.path = "GameInput.JoystickInput";
            joystick.flagPath = "GameInput.IsJoyinput";
            joystick.floatPath = "GameInput.Joysticker";
            joystick.container = (RectTransform)joystick.transform;
            joystick.bgItem = (RectTransform)UI(joystick.gameObject, "Background").transform;
            joystick.moveItem = (RectTransform)UI(joystick.bgItem.gameObject, "Knob").transform;
            joystick.normalInputArea = UI(joystick.gameObject, "NormalArea").AddComponent<Image>();
            joystick.fixedInputArea = UI(joystick.gameObject, "FixedArea").AddComponent<Image>();
            joystick.minMovement = 10;
            joystick.maxMovement = 100;
            joystick.maxMoveDistance = 100;
            joystick.resumeTime = 0.2f;

            AudioManager(AudioUsage.InGameAudio, AudioName.BGMInGame, AudioName.Eat, AudioName.Upgrade);
            return ui;
        }

        static RoundTimer RoundTimer(GameMenuViewModel menu)
        {
            var timer = new GameObject("RoundTimer").AddComponent<RoundTimer>();
            timer.oneRoundTime = 60;
            timer.readyTime = 3;
            timer.firstAlarmTime = 30;
            timer.secondAlarmTime = 10;
            timer.countDownTime = 5;
            timer.lenghtOfAlarmTimeMenuShow = 3;
            timer.alarmAnimator = Child(timer.gameObject, "Alarm").AddComponent<Animator>();
            return timer;
        }

        /// <summary>
        /// A hole: a trigger sphere on a kinematic body, the sensor that finds items around it under
        /// the hole's picture (so it grows with the hole), and the parts the controller shows.
        /// </summary>
        public static GameObject HolePrefab(string tag)
        {
            return EngineHost.CreatePrefab("BlackHole", go =>
            {
                go.tag = tag;
                var hole = go.AddComponent<PlayerController>();
                go.AddComponent<SphereCollider>().isTrigger = true;
                go.AddComponent<Rigidbody>().isKinematic = true;
                hole.targetTags = new[] { Tag.Item };
                hole.acceleration = 20;
                hole.targetLayer = EatenLayer;
                hole.deadTime = 5;
                hole.scoreTextShowTime = 1;
                hole.blackHolePic = Child(go, "BlackHolePic");
                hole.pipe = Child(go, "Pipe").transform;
                hole.currentCamera = Child(go, "Camera");
                hole.currentCamera.transform.localPosition = new Vector3(0, 10, -10);
                hole.uiCamera = Child(go, "UICamera");
                hole.expImage = Child(go, "Exp").AddComponent<Image>();
                hole.directionFlag = Child(go, "Direction");
                hole.levelUpEffect = Child(go, "LevelUp").AddComponent<ParticleSystem>();
                hole.avatarObj = Child(go, "Avatar");
                hole.medalPivot = Child(go, "MedalPivot").transform;
                hole.scoreAnimator = Child(go, "Score").AddComponent<Animator>();

                var sensor = Child(hole.blackHolePic, "Sensor");
                var controller = sensor.AddComponent<SensorController>();
                controller.targetTags = new[] { Tag.Item };
                sensor.AddComponent<SensorEnterHandler>();
                sensor.AddComponent<SensorStayHandler>();
                sensor.AddComponent<SensorExitHandler>();
                var box = sensor.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(2, 2, 2);
                sensor.AddComponent<Rigidbody>().isKinematic = true;
                hole.targetSensor = controller;
            });
        }

        /// <summary>
        /// An item a hole can swallow: a kinematic body with its collider, the info the spawner sets
        /// up and the part that draws it into the hole.
        /// </summary>
        static GameObject ItemPrefab<T>(string name, int eatLevel, int score, Vector3 size) where T : ItemInfo
        {
            return EngineHost.CreatePrefab(name, go =>
            {
                go.tag = Tag.Item;
                go.AddComponent<Rigidbody>().isKinematic = true;
                go.AddComponent<BoxCollider>().size = size;
                var info = go.AddComponent<T>();
                info.eatLevel = eatLevel;
                info.score = score;
                info.itemId = name;
                var adsorbed = go.AddComponent<AdsorbedItem>();
                adsorbed.itemInfo = info;
                adsorbed.hintLessLevel = 1;
                adsorbed.adsorbeYCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, -1));
                adsorbed.cantAdsorbeXCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
                adsorbed.cantAdsorbeYCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
                adsorbed.cantAdsorbeZCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
                info.adsorbedItem = adsorbed;
            });
        }

        /// <summary>
        /// A scene-asset scene: under its root, the spawners of the city's scene type, each with its
        /// pool and spawn unit: standing items in rows along +x from the start, larger further on,
        /// and walkers and cars on their roads; a wall far ahead.
        /// </summary>
        public static void BuildSceneAssets()
        {
            var root = new GameObject("GameSceneRoot");
            root.AddComponent<GameSceneRoot>();
            var spawn = Child(root, "Spawners");
            var city = Child(spawn, "City");
            spawn.AddComponent<SceneSpawnManager>().sceneSpawnConfig = new[]
            {
                new SceneSpawnManager.SceneSpawnConfig { type = SceneType.City, spawnManagerRoot = city }
            };

            Row(city, "Trees", ItemPrefab<StandingReviveItemInfo>("Tree", 1, 20, new Vector3(1, 2, 1)), 3, 5);
            Row(city, "Kiosks", ItemPrefab<StandingReviveItemInfo>("Kiosk", 2, 40, new Vector3(2, 2, 2)), 18, 4);
            Row(city, "Houses", ItemPrefab<StandingReviveItemInfo>("House", 3, 80, new Vector3(3, 3, 3)), 30, 4);

            var walkers = Child(city, "Walkers").AddComponent<HumanBorn>();
            walkers.maxCount = 2;
            walkers.bornPositions = Road(walkers.gameObject, new Vector3(-20, 0, 10), new Vector3(20, 0, 10));
            Spawner(city, "Humans", walkers, RoadItemPrefab("Human", 1, 5, false));

            var cars = Child(city, "Cars").AddComponent<CarBorn>();
            cars.maxCount = 2;
            cars.bornPositions = Road(cars.gameObject, new Vector3(20, 0, -10), new Vector3(-20, 0, -10));
            Spawner(city, "Cars", cars, RoadItemPrefab("Car", 2, 20, true));

            var wall = Child(root, "Wall");
            wall.layer = WallLayer;
            wall.transform.position = new Vector3(0, 0, 60);
            wall.AddComponent<BoxCollider>().size = new Vector3(200, 10, 1);
        }

        /// <summary>Standing items every 3 units along +x from the start, from x = first on.</summary>
        static void Row(GameObject city, string name, GameObject prefab, float first, int count)
        {
            var row = Child(city, name).AddComponent<StandingItemRevive>();
            row.maxCount = count;
            row.revivePositions = new Transform[count];
            for (int i = 0; i < count; i++)
            {
                row.revivePositions[i] = Child(row.gameObject, "Point" + i).transform;
                row.revivePositions[i].position = new Vector3(first + 3 * i, 0, 0);
            }
            Spawner(city, name, row, prefab);
        }

        static GameObject RoadItemPrefab(string name, int eatLevel, int score, bool isCar)
        {
            var prefab = ItemPrefab<RevivableItemInfo>(name, eatLevel, score, Vector3.one);
            var info = prefab.GetComponent<RevivableItemInfo>();
            info.moveSpeed = isCar ? 4 : 1;
            info.isCar = isCar;
            return prefab;
        }

        static Transform[] Road(GameObject parent, params Vector3[] points)
        {
            var road = new Transform[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                road[i] = Child(parent, "Point" + i).transform;
                road[i].position = points[i];
            }
            return road;
        }

        /// <summary>A solo spawner: its pool of the prefabs, filling its unit once at the start.</summary>
        static void Spawner(GameObject parent, string name, BaseSpawnUnit unit, params GameObject[] prefabs)
        {
            var go = Child(parent, name + "Spawner");
            var pool = go.AddComponent<ObjectPool>();
            pool.prefabConfigList = new List<ObjectPool.PrefabConfig>();
            pool.freeNode = Child(go, "Free").transform;
            var manager = go.AddComponent<ElementSpawnManager>();
            manager.soloMode = true;
            manager.pool = pool;
            pool.spawnManager = manager;
            var configs = new List<ElementSpawnManager.PrefabConfig>();
            foreach (var prefab in prefabs)
            {
                configs.Add(new ElementSpawnManager.PrefabConfig { prefab = prefab, maxCount = 6 });
            }
            manager.prefabConfigs = configs.ToArray();
            manager.spawnUnitsList = new List<BaseSpawnUnit> { unit };
        }

        /// <summary>A UI element: a child with a RectTransform.</summary>
        static GameObject UI(GameObject parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform);
            return go;
        }
    }
}
