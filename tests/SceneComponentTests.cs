/*
 * Drives scene-level components through the hosted engine and checks the resulting scene state:
 * the main-menu skin stage and its avatar scroll list, fly icons, the menu tour task, see-through
 * and locked item materials, the round's joysticks and touch input, the landmark's level of detail
 * and sorting-group orders. Most tests boot to the menu or call StartSolo, then move objects, send
 * pointer or touch events and step frames or seconds of engine time before asserting. The nested
 * Probe records trigger contacts so a test can inspect what a sensor touched. Within a test, each
 * assertion relies on the steps run before it, so their order matters.
 */
using System.Collections.Generic;
using System.Linq;
using Dravetix.ColorRoad;
using Dravetix.UI.MenuStates;
using Host;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace Tests
{
    public class SceneComponentTests : RoundTests
    {
        /// <summary>Boots, starts a solo round and, if asked, waits out the ready countdown.</summary>
        static void StartSolo(bool started = true)
        {
            GameRun.BootToMenu();
            Assert.True(Play.StartRound("EnterSoloGame"));
            GameRun.Frames();
            // With started false the method returns without waiting for Timer.isStart, so the
            // caller sees the round during the ready countdown; the landmark test relies on this
            // to read the first level-of-detail label.
            if (started) Assert.True(EngineHost.RunUntil(() => Timer.isStart));
        }

        static string MaterialOf(Component item)
        {
            // Takes the name of the first shared material of the first renderer in the first
            // SetMaterial config, which tells the see-through test whether the item shows its own
            // look or the special one. A missing SetMaterial or an empty configs collection makes
            // this throw rather than return.
            return item.GetComponent<SetMaterial>().configs[0].meshRenderer.sharedMaterials[0].name;
        }

        /// <summary>Records the colliders that touch the object it is on.</summary>
        class Probe : MonoBehaviour
        {
            /// <summary>
            /// Filled by OnTriggerStay and never cleared, so it holds every collider met since the
            /// Probe was added, each once however many physics steps the contact lasts.
            /// </summary>
            public readonly HashSet<Collider> touched = new HashSet<Collider>();

            /// <summary>
            /// Unity calls this during physics steps for each collider staying inside a trigger on
            /// this object, so contacts are only recorded while engine time runs.
            /// </summary>
            void OnTriggerStay(Collider other) { touched.Add(other); }
        }

        [Fact]
        public void MainMenuShowsTheEquippedSkinModelAndItsAvatarListEquipsTheSkinOfThePageItStopsOn()
        {
            var folder = GameRun.NewSaveFolder();
            // Avatar2 is unlocked in the save before boot, so the swipe below can equip it without
            // any purchase.
            GameRun.EditSave(folder, (player, inventory) => inventory.UnlockItems.Add("Avatar2", new UnlockItem { ItemID = "Avatar2", IsUnlock = true }));
            GameRun.BootToMenu(folder);
            var stage = GameObject.Find("MainMenuUI/EquippedAvatar/Stage").transform;
            // The stage starts with the default avatar's model; layer 5 is Unity's built-in UI
            // layer, and the InGameRing child is hidden on the menu.
            Assert.Equal("Hole1(Clone)", stage.GetChild(0).name);
            Assert.Equal(5, stage.GetChild(0).gameObject.layer);
            Assert.False(stage.GetChild(0).Find("InGameRing").gameObject.activeSelf);

            var list = GameObject.Find("MainMenuUI/MainMenuAvatarList");
            var snap = list.GetComponent<HorizontalScrollSnap>();
            // A drag from x 300 to x 50 at the same height is a 250-pixel swipe to the left, which
            // moves the snap on by one page.
            EngineHost.PointerDown(list, new Vector2(300, 200));
            EngineHost.Drag(list, new Vector2(50, 200));
            EngineHost.PointerUp(list, new Vector2(50, 200));
            // Right after the release the equipped avatar is unchanged; only after a second of
            // engine time, once the snap has settled on page 1, is Avatar2 equipped and its model
            // shown.
            Assert.Equal("Avatar1", PlayerCharacter.Instance.CurrentAvatar);
            EngineHost.RunFor(1f);
            Assert.Equal(1, snap.CurrentPage);
            Assert.Equal("Avatar2", PlayerCharacter.Instance.CurrentAvatar);
            Assert.Equal("Hole2(Clone)", stage.GetChild(0).name);
            // The previous model is replaced rather than stacked, so the stage keeps a single
            // child.
            Assert.Equal(1, stage.childCount);
            // The page in focus is scaled to 1.5 and the page left behind returns to 1, both
            // compared to three decimals.
            Assert.Equal(1.5f, snap.ChildScrollSnapItems[1].Content.localScale.x, 3);
            Assert.Equal(1f, snap.ChildScrollSnapItems[0].Content.localScale.x, 3);

            // A server-side reward claim for a timed avatar, with no drag at all, moves the snap
            // to page 2 and swaps the stage model, so the list and stage follow the equipped skin
            // whatever changed it.
            ClientService.Instance.ServerService.ClaimTermlyReward("Termly_Avatar5", ItemType.Avatar, 1);
            EngineHost.RunFor(1f);
            Assert.Equal(2, snap.CurrentPage);
            Assert.Equal("Hole5(Clone)", stage.GetChild(0).name);
        }

        [Fact]
        public void ClearingFlyIconsLeavesOneThatLandedAndWasOnlyDisabled()
        {
            GameRun.BootToMenu();
            int arrivals = 0;
            var icon = new GameObject("Icon").AddComponent<ViewFlyItem>();
            // A 0.1 s flight ends well inside the 0.5 s run below, so the icon has already landed
            // when the instances are cleared.
            icon.duration = 0.1f;
            // With onlyDisable the landed icon is deactivated instead of destroyed; the checks
            // after the clear depend on this.
            icon.onlyDisable = true;
            UIItemFlyManager.Instance.RegisterFlyItem(icon.gameObject);
            // The callback counts arrivals so the test can check that clearing does not run it a
            // second time.
            icon.StartFlying(null, Vector3.zero, Vector3.one, () => arrivals++);
            EngineHost.RunFor(0.5f);
            Assert.False(icon.gameObject.activeSelf);
            // Clearing after the landing must neither call the arrival callback again nor destroy
            // the disabled icon; one frame is stepped so a deferred Destroy would have taken
            // effect.
            UIItemFlyManager.Instance.ClearFlyInstance();
            GameRun.Frames(1);
            Assert.Equal(1, arrivals);
            // Unity's bool conversion on an object is false once it has been destroyed, so this
            // checks that the icon survived the clear.
            Assert.True(icon);
        }

        [Fact]
        public void MenuTourPushesEachMenuOnceThePreviousOneHasShownForItsDuration()
        {
            GameRun.BootToMenu();
            // Held as ITask so the test drives it only through StartTask and IsDone.
            ITask task = Object.FindObjectOfType<ChangeMenuTask>();
            var screens = ScreenManagerEx.Instance.transform;
            // The first call after boot pushes SkinMenu and is done at once, since no earlier menu
            // is still showing.
            task.StartTask();
            Assert.True(task.IsDone);
            Assert.True(screens.Find(ScreenPanelsContainer.SkinMenu).gameObject.activeSelf);

            EngineHost.RunFor(0.5f);
            // Half a second after the first push a second call waits: 1.5 s after that push it is
            // not done and SkinMenu is still up, while at 2.1 s it has pushed GameAssetsMenu and
            // hidden SkinMenu, so the switch falls between those two times.
            task.StartTask();
            EngineHost.RunFor(1f);
            Assert.False(task.IsDone);
            Assert.True(screens.Find(ScreenPanelsContainer.SkinMenu).gameObject.activeSelf);
            EngineHost.RunFor(0.6f);
            Assert.True(task.IsDone);
            Assert.True(screens.Find(ScreenPanelsContainer.GameAssetsMenu).gameObject.activeSelf);
            Assert.False(screens.Find(ScreenPanelsContainer.SkinMenu).gameObject.activeSelf);

            // A third call is done at once and leaves GameAssetsMenu shown.
            task.StartTask();
            Assert.True(task.IsDone);
            Assert.True(screens.Find(ScreenPanelsContainer.GameAssetsMenu).gameObject.activeSelf);
        }

        [Fact]
        public void AnItemBetweenThePlayersCameraAndItsHoleIsSeeThroughWhileThereAndAHolesOwnCollidersNeverMeet()
        {
            StartSolo();
            // Single throws unless exactly one UnrevivableItemInfo sits at x 0; that bench serves
            // as the prop moved in and out of view.
            var bench = Object.FindObjectsOfType<UnrevivableItemInfo>().Single(b => b.transform.position.x == 0).transform;
            var camera = Camera.main.transform.position;
            // The midpoint of the hole and the main camera lies on the line of sight between them.
            var between = (Hole.transform.position + camera) * 0.5f;
            // Behind the hole, as seen from the camera.
            var behind = Hole.transform.position * 2 - between;
            // Example: hole at (0,0,0) and camera at (0,10,-10) give a midpoint of (0,5,-5) and a
            // reflected point of (0,-5,5), dropped here to (0,0,5) on the far side of the hole; on
            // the ground only the horizontal position decides whether the bench blocks the view.
            behind.y = 0;
            bench.position = behind;
            // One frame is enough for the material to follow the new position.
            GameRun.Frames(1);
            Assert.Equal("Bench", MaterialOf(bench));
            // Placed at the midpoint's ground position the bench turns see-through, and moving it
            // behind the hole again restores its own material.
            bench.position = new Vector3(between.x, 0, between.z);
            GameRun.Frames(1);
            Assert.Equal("SeeThrough", MaterialOf(bench));
            bench.position = behind;
            GameRun.Frames(1);
            Assert.Equal("Bench", MaterialOf(bench));

            // The probe on the hole's target sensor records every collider it touches while the
            // hole is driven to the right for two seconds.
            var sensor = Hole.targetSensor.gameObject.AddComponent<Probe>();
            Play.HoldJoystickToward(new Vector3(1, 0, 0));
            EngineHost.RunFor(2f);
            Assert.Contains(sensor.touched, c => c.CompareTag(Tag.Item));
            // The sensor must reach items tagged as items but never the hole's own collider.
            Assert.DoesNotContain(Hole.GetComponent<Collider>(), sensor.touched);

            var prefabMesh = Object.FindObjectOfType<BlackHoleCreater>().playerPrefab.GetComponentInChildren<MeshCollider>().sharedMesh;
            // The hole in the round must not share its collider mesh object with the player
            // prefab's collider.
            Assert.NotSame(prefabMesh, Hole.GetComponentInChildren<MeshCollider>().sharedMesh);
            // No engine error may have been logged at any point in the sequence.
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void RoundCanvasSendsAPressToTheJoystickUnderItAndTheSecondJoystickFeedsTheFireAxesOrFiresOnATap()
        {
            StartSolo();
            // A press near the bottom-left corner lands on the movement joystick, which is
            // released before the fire joystick is tried.
            var move = EngineHost.PointerDownAt(new Vector2(10, 10));
            Assert.Equal("Joystick", move.name);
            EngineHost.PointerUp(move, new Vector2(10, 10));

            var fire = EngineHost.PointerDownAt(new Vector2(800, 360));
            Assert.Equal("FireJoystick", fire.name);
            // A drag 50 pixels right of the press point gives a raw ShootX of 50; the later drag
            // 300 pixels up gives a ShootY of 100, so the raw value is limited to 100 for that
            // drag.
            EngineHost.Drag(fire, new Vector2(850, 360));
            GameRun.Frames(2);
            Assert.Equal(50f, GameInput.Instance.GetButtonRaw(GameInput.VirtualButton.ShootX), 3);
            EngineHost.Drag(fire, new Vector2(800, 660));
            GameRun.Frames(2);
            Assert.Equal(100f, GameInput.Instance.GetButtonRaw(GameInput.VirtualButton.ShootY), 3);
            // Dragging does not fire, neither while held nor after the release.
            Assert.False(GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Fire));
            EngineHost.PointerUp(fire, new Vector2(800, 660));
            GameRun.Frames(2);
            // Release sets the axis back to exactly zero.
            Assert.Equal(0f, GameInput.Instance.GetButtonRaw(GameInput.VirtualButton.ShootY));
            Assert.False(GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Fire));

            // A press at (1120, 160) also reaches the fire joystick, and a release there without
            // any drag sets Fire, so a tap fires.
            Assert.Same(fire, EngineHost.PointerDownAt(new Vector2(1120, 160)));
            EngineHost.PointerUp(fire, new Vector2(1120, 160));
            Assert.True(GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Fire));
        }

        [Fact]
        public void FireJoystickClicksOnceForATapZeroesItsAxisOnReleaseAndADestroyedOneHearsNoCancel()
        {
            StartSolo();
            var fire = GameObject.Find("RoundUI/FireJoystick");
            var joystick = fire.GetComponent<JoystickClickableBinder>();
            int clicks = 0;
            // Counting clicks on the joystick's button lets the test check that a tap clicks
            // exactly once.
            joystick.clickButton.onClick.AddListener(() => clicks++);
            EngineHost.PointerDownAt(new Vector2(1120, 160));
            EngineHost.PointerUp(fire, new Vector2(1120, 160));
            // The event system sends the click to the pressed object after the release.
            joystick.OnPointerClick(new UnityEngine.EventSystems.PointerEventData { position = new Vector2(1120, 160) });
            // Release and click event together must add up to one click, so they do not each
            // count.
            Assert.Equal(1, clicks);

            EngineHost.PointerDownAt(new Vector2(800, 360));
            EngineHost.Drag(fire, new Vector2(850, 360));
            GameRun.Frames(1);
            EngineHost.PointerUp(fire, new Vector2(850, 360));
            // After a 50-pixel drag and a release, FireJoystickInput is zero again.
            Assert.Equal(Vector2.zero, GameInput.Instance.FireJoystickInput);

            Object.Destroy(fire);
            GameRun.Frames(1);
            // The destroyed joystick must have removed itself from CancelJoysticker; the test
            // looks for it among the delegate targets, which expects other handlers to remain,
            // since GetInvocationList on a null delegate throws.
            Assert.DoesNotContain(joystick, GameInput.Instance.CancelJoysticker.GetInvocationList().Select(d => d.Target));
        }

        [Fact]
        public void TouchDebugShowsTheSwipesAndTapsThatTheTouchInputReads()
        {
            StartSolo();
            // A touch begins at x 100, moves to 400 and ends there, a 300-pixel swipe to the
            // right; a second touch then begins and ends at 500 without moving, a tap. Each phase
            // gets its own frame.
            foreach (var touch in new[] { (100f, TouchPhase.Began), (400f, TouchPhase.Moved), (400f, TouchPhase.Ended), (500f, TouchPhase.Began), (500f, TouchPhase.Ended) })
            {
                EngineHost.SetTouches(new Touch { position = new Vector2(touch.Item1, 100), phase = touch.Item2 });
                GameRun.Frames(1);
            }
            // Touches are cleared afterwards; the debug text lists the gestures read, in order,
            // joined by a comma and a space.
            EngineHost.SetTouches();
            Assert.Equal("Right, SingleTap", GameObject.Find("RoundUI/TouchDebug").GetComponent<Text>().text);
        }

        [Fact]
        public void CityLandmarkShowsItsLevelOfDetailByItsDistanceToTheCameraAndComesBackFromBehindIt()
        {
            // Started without waiting out the countdown, so the first label is read in the
            // landmark's starting state.
            StartSolo(false);
            var landmark = GameObject.Find("GameSceneRoot/Landmark").transform;
            Assert.Contains("LOD 0", EngineHost.GuiLabels);
            // Moved 45 units sideways the landmark switches to LOD 2 within one frame.
            landmark.position = new Vector3(45, 0, 5);
            GameRun.Frames(1);
            Assert.Contains("LOD 2", EngineHost.GuiLabels);
            // Placed 11 units behind the camera along z, it is put back at (0, 0, 5) within one
            // frame and shows LOD 0 again.
            landmark.position = new Vector3(0, 0, Camera.main.transform.position.z - 11);
            GameRun.Frames(1);
            Assert.Equal(new Vector3(0, 0, 5), landmark.position);
            Assert.Contains("LOD 0", EngineHost.GuiLabels);
        }

        [Fact]
        public void LockedAndSeeThroughLooksFillEachRendererOfAnItemWithItsOwnNumberOfMaterials()
        {
            GameRun.BootToMenu();
            var item = new GameObject("Item");
            // Two child renderers carry one and two materials, all named Own, so each look must
            // keep every renderer's own material count.
            var renderers = new[] { 1, 2 }.Select(count =>
            {
                var part = new GameObject("Part" + count);
                part.transform.SetParent(item.transform);
                var renderer = part.AddComponent<MeshRenderer>();
                renderer.sharedMaterials = Enumerable.Range(0, count).Select(i => new Material { name = "Own" }).ToArray();
                return renderer;
            }).ToArray();
            var seeThrough = item.AddComponent<SetMaterial>();
            seeThrough.specialMaterial = new Material { name = "SeeThrough" };
            // Init is called only after specialMaterial is set; both components sit on the same
            // item and act on the same two renderers.
            seeThrough.Init();
            var locked = item.AddComponent<SetLockedItemMaterial>();
            locked.specialMaterial = new Material { name = "Locked" };
            locked.Init();
            // Joins each renderer's material names with commas, giving "Own" and "Own,Own" before
            // any look is applied.
            string[] Looks() { return renderers.Select(r => string.Join(",", r.sharedMaterials.Select(m => m.name))).ToArray(); }

            locked.SetLockedMaterial(true);
            Assert.Equal(new[] { "Locked", "Locked,Locked" }, Looks());
            // See-through wins over locked while on, and turning it off returns to the locked look
            // rather than to the own materials.
            seeThrough.SetSpecialMaterial(true);
            Assert.Equal(new[] { "SeeThrough", "SeeThrough,SeeThrough" }, Looks());
            seeThrough.SetSpecialMaterial(false);
            Assert.Equal(new[] { "Locked", "Locked,Locked" }, Looks());
            // The own materials return only once locked is turned off as well.
            locked.SetLockedMaterial(false);
            Assert.Equal(new[] { "Own", "Own,Own" }, Looks());
        }

        [Fact]
        public void SortingGroupPushesItsOrderDownAndEachModifierOffsetsOrOverridesItForItsOwnPart()
        {
            GameRun.BootToMenu();
            // The gained-avatar box is activated directly so its sorting components are live
            // without going through the menu.
            var box = GameObject.Find("MainMenuUI/MessageBoxes").transform.Find(ScreenPanelsContainer.GainedAvatarMessageBox);
            box.gameObject.SetActive(true);
            // Reads, in order: the box canvas, the Model renderer, the Glow canvas, the Glow
            // particles renderer and the Close canvas.
            var orders = new System.Func<int[]>(() => new[]
            {
                box.GetComponent<Canvas>().sortingOrder, box.Find("Model").GetComponent<Renderer>().sortingOrder,
                box.Find("Glow").GetComponent<Canvas>().sortingOrder, box.Find("Glow/Particles").GetComponent<Renderer>().sortingOrder,
                box.Find("Close").GetComponent<Canvas>().sortingOrder,
            });
            box.GetComponent<SortingGroup>().ApplySortingOrder(10);
            // Applying 10 gives the box and Model 10, the Glow canvas and its particles 9 (an
            // offset of -1), and Close 100.
            Assert.Equal(new[] { 10, 10, 9, 9, 100 }, orders());
            box.GetComponent<SortingGroup>().ApplySortingOrder(20);
            // Applying 20 moves the offset parts to 20 and 19 while Close stays at 100, which
            // tells an offset apart from a fixed override.
            Assert.Equal(new[] { 20, 20, 19, 19, 100 }, orders());
        }
    }
}
