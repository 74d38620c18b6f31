// Plays Unity's part for the scenes' smaller components: what the main menu, the rounds, the holes,
// the items and the city hold besides their view models, with the fields the code reads.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Material an item shows while it stands between the camera and the player's hole.</summary>
        static readonly Material SeeThrough = new Material { name = "SeeThrough" };

        /// <summary>
        /// The main menu's avatar: the model of the equipped skin (from Resources "BlackHoles/" and
        /// its model name, parts shown only in a round hidden); the menu's avatar list as pages to
        /// swipe, its page the equipped skin's place in the list, the page in the middle shown
        /// larger; the models by name; the gained-avatar box drawn as one sorting group, its glow
        /// just under the box and its close button over everything; and a tour of the menus.
        /// </summary>
        static void MainMenuComponents(GameObject ui)
        {
            var models = new List<GameObject>();
            foreach (var model in new[] { "Hole1", "Hole2", "Hole3", "Hole4", "Hole5" })
            {
                EngineHost.RegisterPrefab("BlackHoles/" + model, go =>
                {
                    go.AddComponent<MeshRenderer>();
                    var ring = Child(go, "InGameRing");
                    ring.AddComponent<MeshRenderer>();
                    go.AddComponent<PlayerItem>().hideInGameItems = new[] { ring };
                });
                models.Add(Resources.Load<GameObject>("BlackHoles/" + model));
            }
            var avatar = Child(ui, "EquippedAvatar").AddComponent<PrefabInstantiateBinder>();
            avatar.path = "AvatarViewModel.CurrentEquiped.ModelName";
            avatar.content = Child(avatar.gameObject, "Stage").transform;
            avatar.content.gameObject.layer = 5; // the UI layer
            Child(ui, "PrefabManager").AddComponent<PrefabManager>().prefabs = models.ToArray();
            Child(ui, "PlayerLevelViewModel").AddComponent<PlayerLevelViewModel>();

            var list = ui.transform.Find("MainMenuAvatarList").gameObject;
            var scroll = list.AddComponent<ScrollRect>();
            scroll.viewport = (RectTransform)UI(list, "Viewport").transform;
            scroll.viewport.sizeDelta = new Vector2(400, 400);
            scroll.content = (RectTransform)UI(scroll.viewport.gameObject, "Content").transform;
            for (int i = 0; i < models.Count; i++)
            {
                var page = UI(scroll.content.gameObject, "Page" + i);
                Set(page.AddComponent<ScrollSnapItem>(), "content", UI(page, "Content").transform);
            }
            list.AddComponent<HorizontalScrollSnap>();
            var snap = list.AddComponent<HorizontalScrollSnapBinder>();
            snap.sourcePath = "AvatarViewModel.EquipedIndex";
            snap.changeSourcePath = "AvatarViewModel.EquipingIndex";
            list.AddComponent<Dravetix.DataBinding.RefreshScrollSnapLayOutBinder>().path = "AvatarViewModel.RefreshLayOutTrigger";
            Set(list.AddComponent<SelectedSnapItemController>(), "horizonOffset", 400f);

            var box = ui.transform.Find("MessageBoxes/" + ScreenPanelsContainer.GainedAvatarMessageBox).gameObject;
            box.AddComponent<Canvas>();
            box.AddComponent<SortingGroup>();
            Child(box, "Model").AddComponent<MeshRenderer>();
            var glow = Child(box, "Glow");
            glow.AddComponent<Canvas>();
            Child(glow, "Particles").AddComponent<MeshRenderer>();
            var under = glow.AddComponent<SortingGroupModifier>();
            under.value = -1;
            var close = Child(box, "Close");
            close.AddComponent<Canvas>();
            var top = close.AddComponent<SortingGroupModifier>();
            top.modifyType = SortingGroupModifier.ModifyType.Override;
            top.value = 100;

            var tour = Child(ui, "MenuTour");
            var steps = tour.AddComponent<ChangeMenuTaskController>();
            steps.actions = new List<ChangeMenuTaskController.Action>
            {
                new ChangeMenuTaskController.Action { duration = 2, menuStateName = ScreenPanelsContainer.SkinMenu },
                new ChangeMenuTaskController.Action { duration = 2, menuStateName = ScreenPanelsContainer.GameAssetsMenu },
            };
            tour.AddComponent<ChangeMenuTask>().owner = steps;
        }

        /// <summary>
        /// A round's screen: its canvas raycasts its graphics; on the right half a second joystick
        /// (an area that catches presses without drawing) feeds GameInput's fire axes, a tap on its
        /// button fires; the swipes and taps that the touch input reads are shown for debugging.
        /// </summary>
        static void RoundComponents(GameObject ui, GameInput gameInput)
        {
            ui.AddComponent<Canvas>();
            ui.AddComponent<OptimizatedGraphicRaycaster>();

            var fire = UI(ui, "FireJoystick");
            fire.transform.position = new Vector3(960, 360, 0);
            var area = (RectTransform)fire.transform;
            area.sizeDelta = new Vector2(640, 720);
            fire.AddComponent<NonDrawingGraphic>();
            var joystick = fire.AddComponent<JoystickClickableBinder>();
            joystick.path = "GameInput.FireJoystickInput";
            joystick.flagPath = "GameInput.IsFireJoyinput";
            joystick.container = area;
            joystick.bgItem = (RectTransform)UI(fire, "Background").transform;
            joystick.bgItem.gameObject.SetActive(false);
            joystick.moveItem = (RectTransform)UI(joystick.bgItem.gameObject, "Knob").transform;
            joystick.clickItem = UI(fire, "FireIcon");
            joystick.clickButton = UI(fire, "FireButton").AddComponent<Button>();
            joystick.clickButton.onClick.AddListener(() => GameInput.Instance.FireCommand.Execute());
            joystick.clickArea = (RectTransform)joystick.clickButton.transform;
            joystick.clickArea.anchoredPosition = new Vector2(160, -200);
            joystick.clickArea.sizeDelta = new Vector2(160, 160);
            joystick.minMovement = 10;
            joystick.maxMovement = 100;
            joystick.maxMoveDistance = 100;
            joystick.resumeTime = 0.2f;
            var configs = new List<GameInput.InputConfig>(gameInput.inputConfigs)
            {
                new GameInput.InputConfig { input = GameInput.VirtualButton.ShootX, axisInput = GameInput.AxisInput.Vector, axisName = "ShootX" },
                new GameInput.InputConfig { input = GameInput.VirtualButton.ShootY, axisInput = GameInput.AxisInput.Vector, axisName = "ShootY" },
            };
            gameInput.inputConfigs = configs.ToArray();

            gameInput.touchInput.swipeInfo = new TouchInput.InputInfo();
            gameInput.gameObject.AddComponent<TouchInputDebug>();
            var touches = UI(ui, "TouchDebug");
            var text = touches.AddComponent<Text>();
            text.raycastTarget = false;
            var binder = touches.AddComponent<Dravetix.DataBinding.PropertyBinder>();
            binder.path = "TouchInputDebug.Instructions";
            binder.target = text;
            binder.targetProperty = "text";
        }

        /// <summary>
        /// A hole's parts besides the controller's: its collider mesh over the pipe, its own colliders
        /// kept from touching each other; the player's also sees through the items between its camera
        /// and it.
        /// </summary>
        static void HoleComponents(GameObject go, PlayerController hole)
        {
            var mesh = Child(go, "HoleCollider").AddComponent<MeshCollider>();
            mesh.sharedMesh = new Mesh();
            var colliders = go.AddComponent<HoleColliderController>();
            colliders.meshCollider = mesh;
            colliders.pipes = new[] { hole.pipe };
            colliders.radiusOfPipe = 0.5f;

            var own = go.GetComponent<Collider>();
            var sensor = hole.targetSensor.GetComponent<Collider>();
            var pairs = new List<CollisionIgnorer.CollisionPair> { new CollisionIgnorer.CollisionPair { source = own, target = sensor } };
            if (go.CompareTag(Tag.Player))
            {
                var sight = Child(go, "SightZone");
                sight.transform.localPosition = new Vector3(0, 5, -5);
                var zone = sight.AddComponent<BoxCollider>();
                zone.isTrigger = true;
                zone.size = new Vector3(4, 10, 10);
                sight.AddComponent<Rigidbody>().isKinematic = true;
                sight.AddComponent<ItemTransparent>();
                pairs.Add(new CollisionIgnorer.CollisionPair { source = own, target = zone });
                pairs.Add(new CollisionIgnorer.CollisionPair { source = sensor, target = zone });
            }
            go.AddComponent<CollisionIgnorer>().pairs = pairs.ToArray();
        }

        /// <summary>An item's model, which shows the see-through material while it hides the player's hole.</summary>
        static void ItemComponents(GameObject go)
        {
            Child(go, "Model").AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = go.name } };
            var look = go.AddComponent<SetMaterial>();
            look.specialMaterial = SeeThrough;
            look.Init();
        }

        /// <summary>
        /// A landmark of the city whose level of detail is shown over it, and that goes back to its
        /// place once it is well behind the camera.
        /// </summary>
        static void SceneAssetComponents(GameObject root)
        {
            var landmark = Child(root, "Landmark");
            landmark.transform.position = new Vector3(0, 0, 5);
            landmark.AddComponent<MeshRenderer>();
            var lod = landmark.AddComponent<LODSwitcher>();
            lod.lodDistances = new[] { 20f, 40f };
            landmark.AddComponent<SimpleLODShowInfo>().lodSwitcher = lod;
            landmark.AddComponent<SimpleLODTredMill>();
        }
    }
}
