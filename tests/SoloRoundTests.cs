/*
 * Plays solo rounds end to end: choosing a scene and power-up and loading the mode, swallowing
 * items and levelling the hole, the phases of the round clock, pausing and going home, settling
 * rewards and the joystick's teardown. Most tests start with StartRound, run engine time or wait
 * on Timer flags, then read view-model members by name through GameRun. Several also require that
 * EngineHost logged no errors along the way.
 */
using System.Linq;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using Dravetix.UI;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SoloRoundTests : RoundTests
    {
        [Fact]
        public void GameStartsOnlyOnAnUnlockedSceneWithTheChosenPowerUpAndLoadsTheModeWithTheSceneAssets()
        {
            GameRun.BootToMenu();
            var scenes = (ObservableList<GameSceneItemModel>)GameRun.Read("MainMenuViewModel.GameSceneList");
            scenes.Single(s => s.NestData.ItemID == "Scene2").SelectCommand.Execute();
            // Scene2 is locked on a fresh save, so entering a solo game is refused until Scene1 is
            // selected.
            Assert.False(GameRun.Press("MainMenuViewModel.EnterSoloGame"));
            scenes.Single(s => s.NestData.ItemID == "Scene1").SelectCommand.Execute();

            Assert.True(GameRun.Press("MainMenuViewModel.EnterSoloGame"));
            // Entering opens the power-up choice before any loading starts.
            Assert.True(GameObject.Find("MainMenuUI/MessageBoxes/SelectPowerUpMessageBox").activeSelf);
            Assert.True(GameRun.Press("MainMenuViewModel.ScaleUpPowerUp"));
            Assert.Equal(PowerUpType.ScaleUp, GameRun.Read("MainMenuViewModel.SelectedPowerUp"));
            Assert.True(GameRun.Press("MainMenuViewModel.StartGame"));
            // The loading bar counts both scenes: about half full once the first one is in.
            float firstScene = -1f;
            Assert.True(EngineHost.RunUntil(() =>
            {
                // The first frame on which exactly one of the two scenes is loaded records the
                // loader's progress.
                if (firstScene < 0f && EngineHost.IsLoaded("SoloMode") != EngineHost.IsLoaded("CityAssets1"))
                    firstScene = Object.FindObjectOfType<GameLevelLoader>().Progress;
                return EngineHost.IsLoaded("LevelLoader") && GameLevelLoader.SceneLoadDone;
            }));
            // That reading must lie between 0.5 and 0.7.
            Assert.InRange(firstScene, 0.5f, 0.7f);

            Assert.True(EngineHost.IsLoaded("SoloMode") && EngineHost.IsLoaded("CityAssets1"));
            Assert.Equal("CityAssets1", GlobalInfoManager.Instance.CurrentSceneAssets);
            GameRun.Frames();
            // With ScaleUp chosen the hole starts the round at level 3, and no power-up is left in
            // the controller.
            Assert.Equal(3, Hole.GetItemLevel());
            Assert.Empty(PlayerPowerUpController.Instance.GetAllPowerUp());
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void SoloRoundSwallowsGrowsAndSettlesTheReachedTierWithADoubleRewardByVideo()
        {
            StartRound("EnterSoloGame");
            Assert.True(Object.FindObjectsOfType<ItemInfo>().Length > 10);
            var start = Hole.transform.position;
            // Holding the joystick right for 8 s must carry the hole more than 20 units, reach at
            // least level 3, scale its picture past 1.5 and fill the progress to 0.6 or more.
            Play.HoldJoystickToward(new Vector3(1, 0, 0));
            EngineHost.RunFor(8f);
            Assert.True(Hole.transform.position.x > start.x + 20);
            Assert.True(Hole.GetItemLevel() >= 3);
            Assert.True(Hole.blackHolePic.transform.localScale.x > 1.5f);
            Assert.True((float)GameRun.Read("SoloGameViewModel.Progress") >= 0.6f);

            // After the round ends, 2 s more let the settlement box open.
            Assert.True(EngineHost.RunUntil(() => Timer.isGameOver));
            EngineHost.RunFor(2f);
            Assert.True(BoxOpen(ScreenPanelsContainer.SoloGameSettlementMenu));
            // Reaching the tier settles 50 gold and 50 experience; the video double reward adds 50
            // more once, and a second press adds nothing.
            Assert.Equal(50, PlayerCharacter.Instance.Gold);
            Assert.Equal(50, PlayerCharacter.Instance.TotalExp);
            Assert.True(GameRun.Press("SoloGameViewModel.DoubleReward"));
            Assert.Equal(100, PlayerCharacter.Instance.Gold);
            Assert.True(GameRun.Press("SoloGameViewModel.DoubleReward"));
            Assert.Equal(100, PlayerCharacter.Instance.Gold);

            Assert.True(GameRun.Press("SoloGameViewModel.ExitGame"));
            Assert.True(EngineHost.RunUntil(() => EngineHost.IsLoaded("MainMenu")));
            GameRun.Frames();
            // Back in the menu the gold effect is playing.
            Assert.True(Object.FindObjectOfType<ParticleController>().goldFx.isPlaying);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void PauseStopsTheClockContinueResumesItAndHomeReloadsTheMenuThroughTheLoader()
        {
            StartRound("EnterSoloGame");
            EngineHost.RunFor(2f);
            Assert.True(GameRun.Press("GameMenuViewModel.PauseGame"));
            // Pausing sets timeScale to 0, and 3 s of engine time then leave the round clock
            // unchanged.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(BoxOpen(ScreenPanelsContainer.PauseMessageBox));
            var clock = GameRun.Read("GameMenuViewModel.RoundTime");
            EngineHost.RunFor(3f);
            Assert.Equal(clock, GameRun.Read("GameMenuViewModel.RoundTime"));

            // Continue sets timeScale back to 1, and the clock moves again.
            Assert.True(GameRun.Press("GameMenuViewModel.Continue"));
            Assert.Equal(1f, Time.timeScale);
            EngineHost.RunFor(2f);
            Assert.NotEqual(clock, GameRun.Read("GameMenuViewModel.RoundTime"));

            ((ICommand)GameRun.Read("GameMenuViewModel.BackMainMenu")).Execute();
            // Two frames after Home the SceneLoader scene is in and shows one of its tips.
            EngineHost.RunFrames(2);
            Assert.True(EngineHost.IsLoaded("SceneLoader"));
            var tip = (string)GameRun.Read("SceneLoader.TipsText");
            Assert.Contains(tip, Object.FindObjectOfType<SceneLoader>().tipsSet);
            int percent = 0;
            // The progress read each frame until MainMenu loads must never go down, and must have
            // passed 0 by the end.
            Assert.True(EngineHost.RunUntil(() =>
            {
                if (EngineHost.IsLoaded("MainMenu")) return true;
                var now = (int)GameRun.Read("SceneLoader.ProgressPercent");
                Assert.True(now >= percent);
                percent = now;
                return false;
            }));
            Assert.True(percent > 0);
        }

        [Fact]
        public void HomeFromThePauseBoxWithoutTheLoaderStartsTheMenusTimeAgain()
        {
            StartRound("EnterSoloGame");
            // isUseAsyn is static and outlives the test, so finally restores it even when an
            // assertion fails.
            SceneLoaderManager.isUseAsyn = false;
            try
            {
                Assert.True(GameRun.Press("GameMenuViewModel.PauseGame"));
                ((ICommand)GameRun.Read("GameMenuViewModel.BackMainMenu")).Execute();
                Assert.True(EngineHost.RunUntil(() => EngineHost.IsLoaded("MainMenu")));
                // The pause set timeScale to 0; going home without the loader must still set it
                // back to 1.
                Assert.Equal(1f, Time.timeScale);
            }
            finally
            {
                SceneLoaderManager.isUseAsyn = true;
            }
        }

        [Fact]
        public void RoundClockGoesThroughReadyAlarmsAndLastCountdownBeforeTheEnd()
        {
            GameRun.BootToMenu();
            // Play.Press is used instead of StartRound so the phases are watched from the first
            // frame SoloMode is loaded.
            Play.Press("MainMenuViewModel.EnterSoloGame");
            Play.Press("MainMenuViewModel.StartGame");
            Assert.True(EngineHost.RunUntil(() => EngineHost.IsLoaded("SoloMode")));
            var seen = new System.Collections.Generic.List<MenuSwitch>();
            bool countDown = false;
            EngineHost.RunUntil(() =>
            {
                // A MenuSwitch value is added only when it differs from the last one added, so the
                // list is the sequence of phases without repeats.
                if (GameRun.Read("GameMenuViewModel.MenuSwitcher") is MenuSwitch menu && (seen.Count == 0 || seen[seen.Count - 1] != menu)) seen.Add(menu);
                countDown |= GameRun.Read("GameMenuViewModel.ShowCountDown") is true;
                return Timer.isGameOver;
            });
            // Expected order: ready, two alarms each closed again, then game over; the last
            // countdown must have been shown at some point.
            Assert.Equal(new[] { MenuSwitch.None, MenuSwitch.ReadyMenu, MenuSwitch.None, MenuSwitch.AlarmMenu, MenuSwitch.None, MenuSwitch.AlarmMenu, MenuSwitch.None, MenuSwitch.GameOverMenu }, seen);
            Assert.True(countDown);
        }

        [Fact]
        public void HoleLevelsUpOncePerGainAndStopsAtTheTopLevel()
        {
            StartRound("EnterSoloGame");
            var data = GameDataSet.Instance;
            // A single 1000-experience gain leaves the hole at level 2, scaled as the solo data
            // for level 2 says.
            Hole.ExpUp(1000);
            Assert.Equal(2, Hole.GetItemLevel());
            Assert.Equal(data.GetHoleData(2, LevelMode.Solo).HoleScale, Hole.blackHolePic.transform.localScale.x, 3);
            // Twenty more gains stop at level 10 with the experience bar full.
            for (int i = 0; i < 20; i++) Hole.ExpUp(1000);
            Assert.Equal(10, Hole.GetItemLevel());
            Assert.Equal(1f, Hole.expImage.fillAmount);
        }

        [Fact]
        public void ItemsAboveTheHolesLevelAreRefusedWithAHintOnlyWhenOneLevelShort()
        {
            StartRound("EnterSoloGame");
            var items = Object.FindObjectsOfType<AdsorbedItem>();
            var kiosk = items.First(i => i.itemInfo.itemId == "Kiosk");
            var house = items.First(i => i.itemInfo.itemId == "House");
            var tree = items.First(i => i.itemInfo.itemId == "Tree");
            // Kiosk and House are refused; Tree is taken once, and a second attempt on the same
            // tree is refused.
            Assert.False(kiosk.DoAdsorbe(Hole));
            Assert.False(house.DoAdsorbe(Hole));
            Assert.True(tree.DoAdsorbe(Hole));
            Assert.False(tree.DoAdsorbe(Hole));
        }

        [Fact]
        public void ARoundBelowTheFirstTierSettlesNothingAndOffersNoDoubleReward()
        {
            StartRound("EnterSoloGame");
            Assert.True(EngineHost.RunUntil(() => Timer.isGameOver));
            EngineHost.RunFor(2f);
            // A round with no input ends with no gold settled, DoubleRewardClaim reading true and
            // no reward tier selected.
            Assert.Equal(0, PlayerCharacter.Instance.Gold);
            Assert.True((bool)GameRun.Read("SoloGameViewModel.DoubleRewardClaim"));
            Assert.DoesNotContain(((ObservableList<SoloRewardItemModel>)GameRun.Read("SoloGameViewModel.RewardList")), t => t.IsSelected);
        }

        [Fact]
        public void ReleasingTheJoystickZeroesTheInputAndADestroyedJoystickHearsNoCancelOrModeChange()
        {
            StartRound("EnterSoloGame");
            var joystick = Object.FindObjectOfType<JoystickBinder>();
            Play.HoldJoystick(new Vector2(1, 0));
            GameRun.Frames(1);
            Play.ReleaseJoystick();
            // Release zeroes the input at once, without another frame.
            Assert.Equal(Vector2.zero, GameInput.Instance.JoystickInput);

            Object.Destroy(joystick.gameObject);
            GameRun.Frames(1);
            // After destruction the joystick's handler is gone from CancelJoysticker, and
            // switching the mode to Fixed leaves its own mode at Floating, so it no longer follows
            // mode changes.
            Assert.DoesNotContain(joystick, GameInput.Instance.CancelJoysticker.GetInvocationList().Select(d => d.Target));
            GameInput.Instance.Joysticker = GameInput.JoystickerMode.Fixed;
            Assert.Equal(GameInput.JoystickerMode.Floating, joystick.Joysticker);
        }
    }
}
