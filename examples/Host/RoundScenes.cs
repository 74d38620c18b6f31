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

        /// <summary>
        /// Scene builders are registered by scene name. The three city asset scenes share one
        /// builder, so each loads the same spawners, items and wall. Each of the five hole avatars
        /// is registered as a prefab under "BlackHoles/BlackHole/" that holds only a MeshRenderer.
        /// </summary>
        static void RegisterRoundScenes()
        {
            EngineHost.RegisterScene("LevelLoader", BuildLevelLoader);
            EngineHost.RegisterScene("SoloMode", BuildSoloMode);
            EngineHost.RegisterScene("City", BuildCity);
            EngineHost.RegisterScene("BattleRoyale", BuildBattleRoyale);
            foreach (var scene in new[] { "CityAssets1", "CityAssets2", "CityAssets3" })
            {
                EngineHost.RegisterScene(scene, BuildSceneAssets);
            }
            foreach (var avatar in new[] { "Hole1", "Hole2", "Hole3", "Hole4", "Hole5" })
            {
                EngineHost.RegisterPrefab("BlackHoles/BlackHole/" + avatar, go => go.AddComponent<MeshRenderer>());
            }
        }

        /// <summary>
        /// Play.StartRound waits until "LevelLoader" is loaded and GameLevelLoader.SceneLoadDone is
        /// true, so this object is what a round start waits on.
        /// </summary>
        public static void BuildLevelLoader()
        {
            var loader = new GameObject("GameLevelLoader").AddComponent<GameLevelLoader>();
            loader.loadingPanel = Child(loader.gameObject, "LoadingPanel");
        }

        /// <summary>
        /// The solo round: the hole's creator, the level's managers and the round's screens. Each
        /// round scene makes its clock and creator first, so that they start first, as the scene's
        /// script order has it.
        /// </summary>
        public static void BuildSoloMode()
        {
            var timer = RoundTimer();
            // Solo passes zero rivals, so Creater makes a single start point at the origin and an
            // empty rival list.
            Creater(timer, 0).solo = true;
            var ui = RoundUI();
            var solo = Child(ui, "SoloGameViewModel").AddComponent<SoloGameViewModel>();
            // The same view model goes to both the timer and the level item manager, so both
            // report to one solo screen.
            timer.soloGame = solo;
            SoloModeTutorial(ui);

            // The managers are made after the round UI, so the view models they are given already
            // exist.
            LevelManagers().soloGameVM = solo;
        }

        /// <summary>The normal round: rivals of two kinds, whirlwinds, and one rival placed in the city.</summary>
        public static void BuildCity()
        {
            // With four rivals, Creater fills all five start points. The two robot kinds are
            // listed with equal weights. The timer is built inline here, but it is still made
            // before the creator.
            var creater = Creater(RoundTimer(), 4,
                new BlackHoleCreater.EnemyConfig { prefab = HolePrefab<NormalRobot>(Tag.Enemy), weight = 1 },
                new BlackHoleCreater.EnemyConfig { prefab = HolePrefab<HardRobot>(Tag.Enemy), weight = 1 });
            // The tornado settings below are written on the prefab itself, so every tornado
            // instantiated from it starts with them.
            creater.tornadoPrefab = HolePrefab<Tornado>(Tag.Enemy);
            creater.tornadoSpawnTime = 20;
            var tornado = creater.tornadoPrefab.GetComponent<Tornado>();
            tornado.moveDuration = new Vector2(2, 4);
            tornado.tornadoSpeed = 3;
            tornado.lifeTime = 30;
            var ui = RoundUI();
            Child(ui, "BattleRoyaleViewModel").AddComponent<BattleRoyaleViewModel>();
            PositionMonitor(ui);

            var level = LevelManagers();

            // This rival is placed directly in the scene rather than by the creator, and is
            // parented to the level item manager.
            var rival = Object.Instantiate(HolePrefab<EnemyController>(Tag.Enemy), Vector3.zero, Quaternion.identity);
            rival.transform.SetParent(level.transform);
            var enemy = rival.GetComponent<EnemyController>();
            enemy.searchRangeRadius = 10;
            // The rival's own collider is the trigger sphere that HolePrefab put on its root.
            enemy.selfCollider = rival.GetComponent<Collider>();
            // The edges form a square from -100 to 100 on both axes, around the origin.
            enemy.leftEdge = -100;
            enemy.rightEdge = 100;
            enemy.topEdge = 100;
            enemy.bottomEdge = -100;
            enemy.initTime = 5;
            var search = Child(rival, "Search");
            search.AddComponent<SearchEnterHandler>();
            search.AddComponent<SearchExitHandler>();
            // The trigger radius of 10 matches searchRangeRadius, so the search trigger and the
            // set range agree.
            enemy.searchRange = Trigger(search, 10);
            var area = Child(rival, "ItemArea");
            area.AddComponent<ItemEnterHandler>();
            area.AddComponent<ItemExitHandler>();
            // The item area's sphere is not stored anywhere, and its handlers rely on its trigger
            // alone.
            Trigger(area, 2);
            // Moved once its areas are on it, so they stay centred on the rival.
            rival.transform.position = new Vector3(-20, 0, -20);
        }

        /// <summary>The battle royale: rivals that hunt harder as the match goes on, none revived.</summary>
        public static void BuildBattleRoyale()
        {
            var timer = RoundTimer();
            var robot = HolePrefab<BattleRoyaleRobot>(Tag.Enemy);
            var hunter = robot.GetComponent<BattleRoyaleRobot>();
            // Each range is a Vector2 pair, such as 2 to 4.
            hunter.targetLockRange = new Vector2(2, 4);
            hunter.attackLockRange = new Vector2(2, 4);
            hunter.changeTargetRange = new Vector2(2, 4);
            hunter.minDistance = new Vector2(0, 10);
            hunter.maxDistance = new Vector2(10, 40);
            // All four rivals are the same hunting robot.
            Creater(timer, 4, new BlackHoleCreater.EnemyConfig { prefab = robot, weight = 1 });
            var ui = RoundUI();
            var royale = Child(ui, "BattleRoyaleViewModel").AddComponent<BattleRoyaleViewModel>();
            // This is the same 60 as the round timer's oneRoundTime.
            royale.battleRoyaleTime = 60;
            timer.royaleGame = royale;
            PositionMonitor(ui);

            var level = LevelManagers();
            level.royaleGameVM = royale;
            level.reviveTimer = 10;

            // The kill zone is a trigger box centred 10 units along +z from the origin. A size of
            // 2 by 4 by 4 makes it span x -1 to 1 and z 8 to 12.
            var killZone = new GameObject("KillZone");
            killZone.transform.position = new Vector3(0, 0, 10);
            killZone.AddComponent<KillZone>();
            var zone = killZone.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = new Vector3(2, 4, 4);
        }

        /// <summary>The level's managers: the item manager with the leader's medal, and the item data getter.</summary>
        static LevelItemManager LevelManagers()
        {
            // The medal is a child of the manager. The data getter is a separate scene object that
            // is not returned.
            var level = new GameObject("LevelItemManager").AddComponent<LevelItemManager>();
            level.medal = Child(level.gameObject, "Medal");
            new GameObject("ItemsDataInfoGetter").AddComponent<ItemsDataInfoGetter>();
            return level;
        }

        /// <summary>The hole creator: the player at one of five start points, the rivals at the others.</summary>
        static BlackHoleCreater Creater(RoundTimer timer, int enemies, params BlackHoleCreater.EnemyConfig[] rivals)
        {
            var creater = new GameObject("BlackHoleCreater").AddComponent<BlackHoleCreater>();
            creater.roundTimer = timer;
            creater.enemyCount = enemies;
            creater.playerPrefab = HolePrefab<PlayerController>(Tag.Player);
            // One spawn weight entry covers levels 1 to 100 and holds every rival config passed
            // in. For solo, this array is empty.
            creater.enemySpawnConfig = new List<BlackHoleCreater.SpawnWeightConfig>
            {
                new BlackHoleCreater.SpawnWeightConfig { levelMin = 1, levelMax = 100, enemyConfig = rivals }
            };
            var starts = new[] { new Vector3(0, 0, 0), new Vector3(25, 0, 25), new Vector3(-25, 0, 25), new Vector3(25, 0, -25), new Vector3(-25, 0, -25) };
            // There is one start point per rival plus one, taken in order from the five positions
            // above, so enemies can be at most 4. For example, 4 rivals use all five, and 0 rivals
            // uses only the origin.
            creater.createPositions = new Transform[enemies + 1];
            for (int i = 0; i <= enemies; i++)
            {
                creater.createPositions[i] = Child(creater.gameObject, "Start" + i).transform;
                creater.createPositions[i].position = starts[i];
            }
            creater.allFlagHeadName = new List<string> { "ICON_qizi_1", "ICON_qizi_2", "ICON_qizi_3", "ICON_qizi_4" };
            return creater;
        }

        /// <summary>The markers of rivals off screen.</summary>
        static void PositionMonitor(GameObject ui)
        {
            // The monitor is its own marker container. The viewport range keeps markers between
            // 10% and 90% of the screen on both axes.
            var monitor = Child(ui, "EnemyPositionMonitor").AddComponent<EnemyPositionMonitor>();
            monitor.container = monitor.transform;
            monitor.uiCamera = Child(monitor.gameObject, "UICamera").AddComponent<Camera>();
            monitor.viewPortRange = new Vector4(0.1f, 0.9f, 0.1f, 0.9f);
            monitor.planeDistance = 10;
            // Each marker picks its icon and arrow by target type. Only enemies and tornadoes have
            // a config, and their sprites are loaded by name from Resources.
            monitor.viewTemplate = EngineHost.CreatePrefab("EnemyMonitorItem", go =>
            {
                var item = go.AddComponent<EnemyMonitorItem>();
                item.directionItem = Child(go, "Direction").transform;
                item.distance = 20;
                item.icon = Child(go, "Icon").AddComponent<Image>();
                item.arrow = Child(item.directionItem.gameObject, "Arrow").AddComponent<Image>();
                item.configs = new[]
                {
                    new EnemyMonitorItem.MonitorConfig { type = PositionMonitorTargetType.Enemy, icon = Resources.Load<Sprite>("Icon_enemy"), arrow = Resources.Load<Sprite>("Arrow_enemy") },
                    new EnemyMonitorItem.MonitorConfig { type = PositionMonitorTargetType.Tornado, icon = Resources.Load<Sprite>("Icon_tornado"), arrow = Resources.Load<Sprite>("Arrow_tornado") },
                };
            }).GetComponent<EnemyMonitorItem>();
        }

        /// <summary>
        /// Unity reports trigger contacts only when one side has a Rigidbody. The body is made
        /// kinematic so physics never moves it.
        /// </summary>
        static SphereCollider Trigger(GameObject go, float radius)
        {
            var sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
            go.AddComponent<Rigidbody>().isKinematic = true;
            return sphere;
        }

        /// <summary>What every round scene shows: input, the joystick, the round's view models and boxes.</summary>
        static GameObject RoundUI()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var input = new GameObject("GameInput");
            var touch = input.AddComponent<TouchInput>();
            var gameInput = input.AddComponent<GameInput>();
            gameInput.touchInput = touch;
            // Input is switched on through Set with the field name, unlike the fields assigned
            // directly below.
            Set(gameInput, "enableInput", true);
            // Horizontal and Vertical are both read as vector axes.
            gameInput.inputConfigs = new[]
            {
                new GameInput.InputConfig { input = GameInput.VirtualButton.Horizontal, axisInput = GameInput.AxisInput.Vector, axisName = "Horizontal" },
                new GameInput.InputConfig { input = GameInput.VirtualButton.Vertical, axisInput = GameInput.AxisInput.Vector, axisName = "Vertical" },
            };

            var ui = new GameObject("RoundUI");
            // The DataContext is on the root of the round UI, and every view model is made as its
            // child.
            ui.AddComponent<DataContext>();
            var menu = Child(ui, "GameMenuViewModel").AddComponent<GameMenuViewModel>();
            menu.readyParticle = Child(menu.gameObject, "Ready").AddComponent<ParticleSystem>();
            menu.deathParticle = Child(menu.gameObject, "Death").AddComponent<ParticleSystem>();
            menu.alarmParticle = Child(menu.gameObject, "Alarm").AddComponent<ParticleSystem>();
            Child(ui, "FollowBlackHoleMenuViewModel").AddComponent<FollowBlackHoleMenuViewModel>();
            Child(ui, "ScoreViewModel").AddComponent<ScoreViewModel>();
            Child(ui, "ToastViewModel").AddComponent<ToastViewModel>();
            Child(ui, "InGameManager").AddComponent<InGameManager>();
            Child(ui, "InGameStartGameViewModel").AddComponent<InGameStartGameViewModel>();
            Child(ui, "VirtualFindPlayerViewModel").AddComponent<VirtualFindPlayerViewModel>();

            var boxes = Child(ui, "MessageBoxes").AddComponent<MessageBoxManager>();
            // The box manager's object is handed the names of the round's pause, settlement,
            // statistics, power-up, find-player and toast boxes.
            Hidden(boxes.gameObject, ScreenPanelsContainer.PauseMessageBox, ScreenPanelsContainer.GameSettlementMenu,
                ScreenPanelsContainer.SoloGameSettlementMenu, ScreenPanelsContainer.RoyaleStatisticMenu,
                ScreenPanelsContainer.InGameSelectPowerUpMessageBox, ScreenPanelsContainer.InGameVirtualFindMessageBox, "ToastMessageBox");

            // The binder's paths name members of GameInput, the object built above.
            // Play.HoldJoystick presses at zero and drags by direction times 100. For example,
            // direction (1, 0) drags 100, which equals maxMovement and maxMoveDistance.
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

            RoundComponents(ui, gameInput);
            // The round's audio manager is given the in-game music and the eating and level-up
            // sounds.
            AudioManager(AudioUsage.InGameAudio, AudioName.BGMInGame, AudioName.Eat, AudioName.Upgrade);
            return ui;
        }

        static RoundTimer RoundTimer()
        {
            var timer = new GameObject("RoundTimer").AddComponent<RoundTimer>();
            // A round lasts 60, with a ready phase of 3, alarms at 30 and 10, and a countdown of
            // 5.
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
        /// the hole's picture (so it grows with the hole), and the parts the controller shows; the
        /// player's camera is the main camera, a rival has its name and icons over it.
        /// </summary>
        public static GameObject HolePrefab<T>(string tag) where T : PlayerController
        {
            // Each prefab is named after its controller type, so HolePrefab gives every
            // PlayerController subtype exactly one prefab name.
            return EngineHost.CreatePrefab(typeof(T).Name, go =>
            {
                go.tag = tag;
                var hole = go.AddComponent<T>();
                go.AddComponent<SphereCollider>().isTrigger = true;
                go.AddComponent<Rigidbody>().isKinematic = true;
                hole.targetTags = new[] { Tag.Item };
                hole.acceleration = 20;
                // The target layer is EatenLayer, the layer an item moves to while a hole draws it
                // in.
                hole.targetLayer = EatenLayer;
                hole.deadTime = 5;
                hole.scoreTextShowTime = 1;
                hole.blackHolePic = Child(go, "BlackHolePic");
                hole.pipe = Child(go, "Pipe").transform;
                hole.currentCamera = Child(go, "Camera");
                // The camera sits 10 above and 10 behind the hole and is turned once, at build
                // time, to look at it.
                hole.currentCamera.transform.localPosition = new Vector3(0, 10, -10);
                hole.currentCamera.AddComponent<Camera>().transform.LookAt(go.transform);
                // Only the player's camera is tagged MainCamera, so rivals' cameras are never the
                // main camera.
                if (tag == Tag.Player) hole.currentCamera.tag = "MainCamera";
                hole.uiCamera = Child(go, "UICamera");
                hole.expImage = Child(go, "Exp").AddComponent<Image>();
                hole.directionFlag = Child(go, "Direction");
                hole.levelUpEffect = Child(go, "LevelUp").AddComponent<ParticleSystem>();
                hole.avatarObj = Child(go, "Avatar");
                hole.medalPivot = Child(go, "MedalPivot").transform;
                hole.scoreAnimator = Child(go, "Score").AddComponent<Animator>();

                // The sensor's 2-unit trigger box carries its own kinematic body, so it reports
                // items on its own.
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
                HoleComponents(go, hole);

                // Only BaseRobot or EnemyController holes get the overhead canvas. A plain
                // PlayerController returns here without one.
                var robot = hole as BaseRobot;
                var enemy = hole as EnemyController;
                if (robot == null && enemy == null) return;
                var canvas = Child(go, "Canvas").AddComponent<Canvas>();
                var name = Child(canvas.gameObject, "Name").AddComponent<Text>();
                var stars = new[] { Child(canvas.gameObject, "Star1"), Child(canvas.gameObject, "Star2"), Child(canvas.gameObject, "Star3") };
                var backgrounds = new[] { Child(canvas.gameObject, "Bg1"), Child(canvas.gameObject, "Bg2") };
                // The star and background icons start hidden.
                foreach (var icon in stars) icon.SetActive(false);
                foreach (var icon in backgrounds) icon.SetActive(false);
                // The same parts are assigned to whichever of the two types the hole is.
                if (robot != null)
                {
                    robot.canvas = canvas;
                    robot.enemyNameText = name;
                    robot.iconStar = stars;
                    robot.iconBg = backgrounds;
                }
                else
                {
                    enemy.canvas = canvas;
                    enemy.enemyNameText = name;
                    enemy.iconStar = stars;
                    enemy.iconBg = backgrounds;
                }
            });
        }

        /// <summary>
        /// An item a hole can swallow: a kinematic body with its collider on a child, the info the
        /// spawner sets up and the part that draws it into the hole.
        /// </summary>
        static GameObject ItemPrefab<T>(string name, int eatLevel, int score, Vector3 size) where T : ItemInfo
        {
            return EngineHost.CreatePrefab(name, go =>
            {
                // The root is tagged Item, and so is the collider child below. The collider that
                // triggers meet is on that child.
                go.tag = Tag.Item;
                go.AddComponent<Rigidbody>().isKinematic = true;
                var shape = Child(go, "Collider");
                shape.tag = Tag.Item;
                shape.AddComponent<BoxCollider>().size = size;
                var info = go.AddComponent<T>();
                info.eatLevel = eatLevel;
                info.score = score;
                // The item id is the prefab name, such as "Tree" or "Car".
                info.itemId = name;
                var adsorbed = go.AddComponent<AdsorbedItem>();
                adsorbed.itemInfo = info;
                adsorbed.hintLessLevel = 1;
                // Over its time range, the Y curve of drawing in falls from 0 to -1. When an item
                // cannot be drawn in, the X curve rises to 1 at halfway and returns to 0, and the
                // Y and Z curves stay at 0.
                adsorbed.adsorbeYCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, -1));
                adsorbed.cantAdsorbeXCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
                adsorbed.cantAdsorbeYCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
                adsorbed.cantAdsorbeZCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
                info.adsorbedItem = adsorbed;
                ItemComponents(go);
            });
        }

        /// <summary>
        /// A scene-asset scene: under its root, the spawners of the city's scene type, each with its
        /// pool and spawn unit: standing items in rows along +x from the start, larger further on,
        /// and walkers and cars on their roads; benches that come back in a battle royale; a wall
        /// far ahead.
        /// </summary>
        public static void BuildSceneAssets()
        {
            var root = new GameObject("GameSceneRoot");
            root.AddComponent<GameSceneRoot>();
            var spawn = Child(root, "Spawners");
            var city = Child(spawn, "City");
            // Only the City scene type has a spawner root.
            spawn.AddComponent<SceneSpawnManager>().sceneSpawnConfig = new[]
            {
                new SceneSpawnManager.SceneSpawnConfig { type = SceneType.City, spawnManagerRoot = city }
            };

            // Rows start at x 3, 18 and 30, with levels 1, 2 and 3 and scores 20, 40 and 80. For
            // example, the trees stand at x 3, 6, 9, 12 and 15, and the houses at x 30 to 39.
            Row(city, "Trees", ItemPrefab<StandingReviveItemInfo>("Tree", 1, 20, new Vector3(1, 2, 1)), 3, 5);
            Row(city, "Kiosks", ItemPrefab<StandingReviveItemInfo>("Kiosk", 2, 40, new Vector3(2, 2, 2)), 18, 4);
            Row(city, "Houses", ItemPrefab<StandingReviveItemInfo>("House", 3, 80, new Vector3(3, 3, 3)), 30, 4);

            var walkers = Child(city, "Walkers").AddComponent<HumanBorn>();
            walkers.maxCount = 2;
            // Walkers start at x -20 and end at x 20 along z 10. Cars run the other way, from x 20
            // to x -20 along z -10. At most two of each exist at a time.
            walkers.bornPositions = Road(walkers.gameObject, new Vector3(-20, 0, 10), new Vector3(20, 0, 10));
            Spawner(city, "Humans", walkers, RoadItemPrefab("Human", 1, 5, false));

            var cars = Child(city, "Cars").AddComponent<CarBorn>();
            cars.maxCount = 2;
            cars.bornPositions = Road(cars.gameObject, new Vector3(20, 0, -10), new Vector3(-20, 0, -10));
            Spawner(city, "Cars", cars, RoadItemPrefab("Car", 2, 20, true));

            var bench = ItemPrefab<UnrevivableItemInfo>("Bench", 1, 15, Vector3.one);
            var info = bench.GetComponent<UnrevivableItemInfo>();
            // Benches are unrevivable with no hanging items, yet reviveInRoyaleMode is true.
            info.hangItem = new UnrevivableItemInfo[0];
            info.reviveInRoyaleMode = true;
            // Three benches are instantiated directly under the root at x -6, 0 and 6 along z -5,
            // not through a spawner.
            foreach (var x in new[] { -6f, 0f, 6f })
            {
                Object.Instantiate(bench, new Vector3(x, 0, -5), Quaternion.identity).transform.SetParent(root.transform);
            }

            // The wall sits 60 along +z on WallLayer and is 200 wide, so holes slide along it.
            var wall = Child(root, "Wall");
            wall.layer = WallLayer;
            wall.transform.position = new Vector3(0, 0, 60);
            wall.AddComponent<BoxCollider>().size = new Vector3(200, 10, 1);
            SceneAssetComponents(root);
        }

        /// <summary>Standing items every 3 units along +x from the start, from x = first on.</summary>
        static void Row(GameObject city, string name, GameObject prefab, float first, int count)
        {
            // For example, first 18 and count 4 give points at x 18, 21, 24 and 27, all at z 0.
            // maxCount equals the number of points.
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

        /// <summary>
        /// A car moves at speed 4 and a walker at speed 1. Both use a unit box collider.
        /// </summary>
        static GameObject RoadItemPrefab(string name, int eatLevel, int score, bool isCar)
        {
            var prefab = ItemPrefab<RevivableItemInfo>(name, eatLevel, score, Vector3.one);
            var info = prefab.GetComponent<RevivableItemInfo>();
            info.moveSpeed = isCar ? 4 : 1;
            info.isCar = isCar;
            return prefab;
        }

        /// <summary>
        /// Points become child transforms in the order given, from a road's start to its end.
        /// </summary>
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
            // The pool and its manager refer to each other. Objects the pool holds but does not
            // use go under the Free child.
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
                // Each prefab is capped at six copies.
                configs.Add(new ElementSpawnManager.PrefabConfig { prefab = prefab, maxCount = 6 });
            }
            manager.prefabConfigs = configs.ToArray();
            manager.spawnUnitsList = new List<BaseSpawnUnit> { unit };
        }

        /// <summary>A UI element: a child with a RectTransform.</summary>
        static GameObject UI(GameObject parent, string name)
        {
            // The RectTransform is added at creation, so the joystick's parts can be cast to
            // RectTransform.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform);
            return go;
        }
    }
}
