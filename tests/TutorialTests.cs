/*
 * Drives the tutorial guide singleton through its stages and steps with small hand-made
 * configurations, then plays a whole first game from a fresh save. StepOf, ConditionStepOf,
 * FirstGame and DoubleReward build one-stage configurations that replace the guide's own; Reload
 * makes the guide rebuild from them and from saved state. Node puts a TutorialItem in the scene
 * with its settings in place before it is enabled. Tap presses a target and runs frames so the
 * guide can react. The last test boots twice from one save folder, so the second boot reads what
 * the first game saved.
 */
using System.Collections.Generic;
using Dravetix.ColorRoad;
using Host;
using UnityEngine;
using Xunit;
using ConditionStep = TutorialGuideManager.ConditionTutorialStepItem;
using Step = TutorialGuideManager.TutorialGuideStepItem;

namespace Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Read on every use, so after a reboot it returns whichever instance is current.
        /// </summary>
        static TutorialGuideManager Guide { get { return TutorialGuideManager.Instance; } }

        /// <summary>The guide's text while its panel is open, else null.</summary>
        static string Shown()
        {
            return Guide.contentPanel.activeSelf ? Guide.contentText.text : null;
        }

        static string Text(GuideStepType step)
        {
            // Adding the enum to the prefix string appends the step's name, which forms the hint
            // text key.
            return GameDataSet.Instance.GetHintText(TutorialGuideManager.TutorialLoacalize + step);
        }

        static void Tap(GameObject target)
        {
            // Frames run after the press so the guide has handled it before the caller asserts.
            EngineHost.PointerDown(target, Vector2.zero, 1);
            GameRun.Frames();
        }

        static void Tap(string path) { Tap(GameObject.Find(path)); }

        /// <summary>Taps the guide's text away and waits for its panel to close.</summary>
        static void CloseText()
        {
            Tap(Guide.contentPanel);
            // One second of frames lets the panel finish closing before the next check.
            EngineHost.RunFor(1f);
        }

        /// <summary>A step shown by the hand only, done by one tap.</summary>
        static Step StepOf(GuideStepType type, StepImportance importance = StepImportance.Normal)
        {
            // A target of 1 means one tap completes the step; disableContent leaves the text panel
            // closed.
            return new Step { stepType = type, targetValue = 1, disableContent = true, stepImportance = importance };
        }

        static ConditionStep ConditionStepOf(GuideStepType type, bool savePoint = false)
        {
            // Bound to the DoubleReward condition stage, the same stage Node gives condition
            // nodes; savePoint marks the step whose completion saves the stage.
            return new ConditionStep { stepType = type, ralateConditionStage = ConditionTutorialStage.DoubleReward, targetValue = 1, disableContent = true, savePoint = savePoint };
        }

        static List<TutorialGuideManager.TutorialStageState> FirstGame(params Step[] steps)
        {
            var stage = new TutorialGuideManager.TutorialStageState(GuideStageType.FirstGame);
            // The stage holds exactly the given steps, in the given order.
            stage.stepList.AddRange(steps);
            return new List<TutorialGuideManager.TutorialStageState> { stage };
        }

        static List<TutorialGuideManager.ConditionTutorialStageState> DoubleReward(params ConditionStep[] steps)
        {
            var stage = new TutorialGuideManager.ConditionTutorialStageState(ConditionTutorialStage.DoubleReward);
            stage.stepList.AddRange(steps);
            return new List<TutorialGuideManager.ConditionTutorialStageState> { stage };
        }

        /// <summary>Sets the guide up again, as it starts: its stages, and the saved state and flag read.</summary>
        static void Reload()
        {
            Guide.Init();
            GameRun.Frames();
        }

        /// <summary>A tutorial node of the step, with its view, put in the scene.</summary>
        static TutorialItem Node(GuideStepType step, bool condition = false, bool disableView = false)
        {
            var go = new GameObject("Node" + step);
            // The object stays inactive while the component is set up, so its enable handling runs
            // only at SetActive(true), with step, flags and view already set.
            go.SetActive(false);
            var node = go.AddComponent<TutorialItem>();
            node.step = step;
            node.isConditionTutorial = condition;
            node.disableView = disableView;
            node.conditionStage = ConditionTutorialStage.DoubleReward;
            // The view is made a child of the node.
            node.view = new GameObject("View").transform;
            node.view.SetParent(go.transform);
            go.SetActive(true);
            return node;
        }

        [Fact]
        public void AStageMovesOnOnlyWhenItsStepsAreDoneAndTheStagesBeforeTheOneReachedCountAsDone()
        {
            GameRun.BootToMenu();
            Guide.tutorialConfigData = FirstGame(StepOf(GuideStepType.MoveHole), StepOf(GuideStepType.GrowHole, StepImportance.Low));
            Reload();
            var move = Node(GuideStepType.MoveHole);
            Assert.True(move.EnableTutorial);

            // The server's move to the next stage is not taken while a step is left.
            ClientService.Instance.ServerService.SetTutorialState(1);
            GameRun.Frames();
            Assert.Equal(GuideStageType.FirstGame, Guide.CurrentStage);

            // Only a low step is left: the stage counts as done and is saved.
            Tap(move.gameObject);
            Assert.False(move.EnableTutorial);
            // FirstGame is the only stage given, so moving past it reaches MaxCount, meaning no
            // stage is left.
            Assert.Equal(GuideStageType.MaxCount, Guide.CurrentStage);
            // A node made for the skipped low step after the stage ended is not enabled.
            Assert.False(Node(GuideStepType.GrowHole).EnableTutorial);
            // After reloading, the saved state still puts the guide past the stage.
            Reload();
            Assert.Equal(GuideStageType.MaxCount, Guide.CurrentStage);
        }

        [Fact]
        public void NodesWaitWhileASystemUnlocks()
        {
            GameRun.BootToMenu();
            Guide.tutorialConfigData = FirstGame(StepOf(GuideStepType.MoveHole));
            Guide.conditionTutorialConfig = DoubleReward(ConditionStepOf(GuideStepType.ClickDoubleReward));
            Reload();

            // While a system unlocks, the mask is up but fully transparent and a node of the
            // current step stays disabled; clearing the flag enables that same node without making
            // it again.
            Guide.UnlockingSystem = true;
            Assert.True(Guide.mask.gameObject.activeSelf);
            Assert.Equal(0f, Guide.mask.color.a);
            var move = Node(GuideStepType.MoveHole);
            Assert.False(move.EnableTutorial);
            Guide.UnlockingSystem = false;
            Assert.True(move.EnableTutorial);
        }

        [Fact]
        public void OnlyASavePointSavesItsConditionStageSoTheStepsBeforeItStartAgainWhenReadBack()
        {
            GameRun.BootToMenu();
            // Only the second step is a save point, so finishing the first one alone saves
            // nothing.
            Guide.conditionTutorialConfig = DoubleReward(ConditionStepOf(GuideStepType.MoveHole), ConditionStepOf(GuideStepType.ClickDoubleReward, true));
            Reload();
            var move = Node(GuideStepType.MoveHole, true);
            Tap(move.gameObject);
            Assert.False(Guide.CheckConditionStageStateComplete(ConditionTutorialStage.DoubleReward));

            // The old node is removed so the node made after the reload is the only one for its
            // step.
            Object.Destroy(move.gameObject);
            Reload();
            move = Node(GuideStepType.MoveHole, true);
            // Since nothing was saved, the reload starts the stage over at MoveHole.
            Assert.True(move.EnableTutorial);
            Tap(move.gameObject);
            var reward = Node(GuideStepType.ClickDoubleReward, true);
            Assert.True(reward.EnableTutorial);
            Tap(reward.gameObject);
            Assert.True(Guide.CheckConditionStageStateComplete(ConditionTutorialStage.DoubleReward));

            Object.Destroy(move.gameObject);
            Object.Destroy(reward.gameObject);
            // Read back from the save, the completed stage enables neither node.
            Reload();
            Assert.False(Node(GuideStepType.MoveHole, true).EnableTutorial);
            Assert.False(Node(GuideStepType.ClickDoubleReward, true).EnableTutorial);
        }

        [Fact]
        public void AViewlessNodeCompletesItsStepAsSoonAsItsTurnComes()
        {
            GameRun.BootToMenu();
            Guide.tutorialConfigData = FirstGame(StepOf(GuideStepType.MoveHole), StepOf(GuideStepType.GrowHole));
            Guide.conditionTutorialConfig = DoubleReward(ConditionStepOf(GuideStepType.MoveHole), ConditionStepOf(GuideStepType.ClickDoubleReward));
            Reload();
            // A viewless condition node completes its step as soon as it is made, so the next
            // condition step is enabled at once.
            Node(GuideStepType.MoveHole, true, true);
            Assert.True(Node(GuideStepType.ClickDoubleReward, true).EnableTutorial);

            // Made before its turn, this viewless GrowHole node completes its step once tapping
            // MoveHole makes it current, so the stage ends.
            Node(GuideStepType.GrowHole, disableView: true);
            Tap(Node(GuideStepType.MoveHole).gameObject);
            Assert.Equal(GuideStageType.MaxCount, Guide.CurrentStage);
        }

        [Fact]
        public void ANodeThatLeavesFreesTheStepOfItsOwnExtraValueForItsReturn()
        {
            GameRun.BootToMenu();
            // Both stages hold two MoveHole steps, the second with extraValue 1.
            var later = StepOf(GuideStepType.MoveHole);
            later.extraValue = 1;
            var laterCondition = ConditionStepOf(GuideStepType.MoveHole);
            laterCondition.extraValue = 1;
            Guide.tutorialConfigData = FirstGame(StepOf(GuideStepType.MoveHole), later);
            Guide.conditionTutorialConfig = DoubleReward(ConditionStepOf(GuideStepType.MoveHole), laterCondition);
            Reload();
            foreach (var condition in new[] { false, true })
            {
                // For an ordinary and a condition node alike, turning the node off and on again
                // leaves it enabled.
                var move = Node(GuideStepType.MoveHole, condition);
                Assert.True(move.EnableTutorial);
                move.gameObject.SetActive(false);
                move.gameObject.SetActive(true);
                Assert.True(move.EnableTutorial);
            }
        }

        [Fact]
        public void FirstGameRunsTheTutorialStepsAsThePlayerMeetsThemAndFinishedOnesDoNotStartAgain()
        {
            // A fresh folder gives the first boot no saved tutorial state; the same folder is
            // booted again at the end.
            var folder = GameRun.NewSaveFolder();
            GameRun.BootToMenu(folder);
            Assert.Equal(GuideStageType.FirstGame, Guide.CurrentStage);
            // The menu opens with the ClickSoloGame text, and the hand appears only after that
            // text is closed.
            Assert.Equal(Text(GuideStepType.ClickSoloGame), Shown());
            Assert.False(Guide.hand.gameObject.activeSelf);
            CloseText();
            Assert.True(Guide.hand.gameObject.activeSelf);

            // The start button's step shows no text, only the hand.
            Tap("MainMenuUI/SoloGameButton");
            Assert.Null(Shown());
            Assert.True(Guide.hand.gameObject.activeSelf);
            Tap("MainMenuUI/MessageBoxes/SelectPowerUpMessageBox/StartGameButton");
            Assert.False(Guide.hand.gameObject.activeSelf);
            // Waits for the level to load and its round timer to start before the in-game steps.
            Assert.True(EngineHost.RunUntil(() => GameLevelLoader.SceneLoadDone));
            var timer = Object.FindObjectOfType<RoundTimer>();
            Assert.True(EngineHost.RunUntil(() => timer.isStart));

            Assert.Equal(Text(GuideStepType.MoveHole), Shown());
            CloseText();
            // Moving the hole finishes MoveHole and brings up the GrowHole text.
            Play.HoldJoystickToward(new Vector3(1, 0, 0));
            Assert.Equal(Text(GuideStepType.GrowHole), Shown());
            CloseText();
            Assert.True(EngineHost.RunUntil(() => Guide.CurrentStage == GuideStageType.MaxCount));
            // The first game stage ends with the player at level 3 and the hand hidden.
            Assert.Equal(3, ScoreViewModel.Instance.PlayerLevel);
            Assert.False(Guide.hand.gameObject.activeSelf);

            // The first results show the double reward button, a save point.
            Assert.True(EngineHost.RunUntil(() => timer.isGameOver));
            // Two seconds after game over, the results are up and show the ClickDoubleReward text.
            EngineHost.RunFor(2f);
            Assert.Equal(Text(GuideStepType.ClickDoubleReward), Shown());
            CloseText();
            var gold = PlayerCharacter.Instance.Gold;
            Tap("RoundUI/MessageBoxes/" + ScreenPanelsContainer.SoloGameSettlementMenu + "/DoubleRewardButton");
            // The double reward doubles the gold held before the tap.
            Assert.Equal(2 * gold, PlayerCharacter.Instance.Gold);
            Assert.False(Guide.hand.gameObject.activeSelf);
            Assert.True(GameRun.Press("SoloGameViewModel.ExitGame"));
            Assert.True(EngineHost.RunUntil(() => EngineHost.IsLoaded("MainMenu")));
            GameRun.Frames();
            // Back in the menu no text is shown and no errors were recorded during the game.
            Assert.Null(Shown());
            Assert.Empty(EngineHost.Errors);

            // Booting again from the same folder reads the saved stage and condition stage, so no
            // text and no hand appear, even at the solo game button.
            GameRun.BootToMenu(folder);
            Assert.Equal(GuideStageType.MaxCount, Guide.CurrentStage);
            Assert.True(Guide.CheckConditionStageStateComplete(ConditionTutorialStage.DoubleReward));
            Assert.Null(Shown());
            Tap("MainMenuUI/SoloGameButton");
            Assert.False(Guide.hand.gameObject.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
