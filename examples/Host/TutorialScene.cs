// Plays Unity's part for the tutorial: the guide of the Start scene with its overlay and its stage
// configuration, and the tutorial nodes on the objects of the main menu and of the solo round that
// its steps point at.
using System.Collections.Generic;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ConditionStep = TutorialGuideManager.ConditionTutorialStepItem;
using Step = TutorialGuideManager.TutorialGuideStepItem;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The guide, kept across scenes: under its render root the mask (first, so that a view
        /// put above it is drawn over it), the hand and the text panel that closes on a tap. The
        /// first game is one stage: the solo button, the start button, the joystick, then the hole
        /// grown to level 3. The first solo results show the double reward button, a save point.
        /// </summary>
        static void TutorialGuide()
        {
            var guide = new GameObject("TutorialGuideManager").AddComponent<TutorialGuideManager>();
            var root = UI(guide.gameObject, "RenderRoot");
            guide.renderRoot = root.transform;
            guide.renderCamera = Child(guide.gameObject, "RenderCamera").AddComponent<Camera>();
            guide.distance = 10;
            guide.mask = UI(root, "Mask").AddComponent<Image>();
            guide.mask.color = new Color(0, 0, 0, 0.6f);
            guide.mask.gameObject.SetActive(false);
            guide.hand = UI(root, "Hand").transform;
            guide.hand.gameObject.SetActive(false);
            guide.contentPanel = UI(root, "ContentPanel");
            guide.contentPanel.AddComponent<TapButton>().onClick = () => TutorialGuideManager.Instance.DelayExitContentPanel();
            guide.contentText = UI(guide.contentPanel, "Text").AddComponent<Text>();
            guide.contentPanel.SetActive(false);
            guide.delayExitContentTime = 0.5f;

            var firstGame = new TutorialGuideManager.TutorialStageState(GuideStageType.FirstGame);
            firstGame.stepList.Add(new Step { stepType = GuideStepType.ClickSoloGame, targetValue = 1 });
            firstGame.stepList.Add(new Step { stepType = GuideStepType.ClickStartGame, targetValue = 1, disableContent = true });
            firstGame.stepList.Add(new Step { stepType = GuideStepType.MoveHole, targetValue = 1 });
            firstGame.stepList.Add(new Step { stepType = GuideStepType.GrowHole, targetValue = 3, completeFunction = KPICompleteFunction.Replace });
            guide.tutorialConfigData = new List<TutorialGuideManager.TutorialStageState> { firstGame };

            var doubleReward = new TutorialGuideManager.ConditionTutorialStageState(ConditionTutorialStage.DoubleReward);
            doubleReward.stepList.Add(new ConditionStep { stepType = GuideStepType.ClickDoubleReward, ralateConditionStage = ConditionTutorialStage.DoubleReward, targetValue = 1, savePoint = true });
            guide.conditionTutorialConfig = new List<TutorialGuideManager.ConditionTutorialStageState> { doubleReward };

            guide.unlockSystemData = new List<TutorialGuideManager.UnlockSystemConfig>();
            guide.overriderConfig = new List<TutorialGuideManager.TutorialStepOverrider>();
            guide.conditionOverriderConfig = new List<TutorialGuideManager.ConditionTutorialOverrider>();
        }

        /// <summary>The main menu's solo button, and the start button of its power-up box.</summary>
        static void MainMenuTutorial(GameObject ui)
        {
            TutorialButton(ui, "SoloGameButton", "MainMenuViewModel.EnterSoloGame", GuideStepType.ClickSoloGame);
            var box = ui.transform.Find("MessageBoxes/" + ScreenPanelsContainer.SelectPowerUpMessageBox).gameObject;
            TutorialButton(box, "StartGameButton", "MainMenuViewModel.StartGame", GuideStepType.ClickStartGame);
        }

        /// <summary>
        /// The round's joystick, the player's level shown, and the double reward button of the solo
        /// results.
        /// </summary>
        static void SoloModeTutorial(GameObject ui)
        {
            TutorialNode(ui.transform.Find("Joystick").gameObject, GuideStepType.MoveHole);
            TutorialNode(UI(ui, "PlayerLevel"), GuideStepType.GrowHole).path = "ScoreViewModel.PlayerLevel";
            var results = ui.transform.Find("MessageBoxes/" + ScreenPanelsContainer.SoloGameSettlementMenu).gameObject;
            var doubleReward = TutorialButton(results, "DoubleRewardButton", "SoloGameViewModel.DoubleReward", GuideStepType.ClickDoubleReward);
            doubleReward.isConditionTutorial = true;
            doubleReward.conditionStage = ConditionTutorialStage.DoubleReward;
        }

        /// <summary>
        /// A button that runs the command at path, with the tutorial's node of the step on it
        /// first, so that the node counts the tap before the command closes the button's box.
        /// </summary>
        static TutorialItem TutorialButton(GameObject parent, string name, string path, GuideStepType step)
        {
            var button = UI(parent, name);
            var node = TutorialNode(button, step);
            button.AddComponent<TapButton>().onClick = () =>
            {
                var command = (ICommand)Play.Read(path);
                if (command.CanExecute()) command.Execute();
            };
            return node;
        }

        /// <summary>The tutorial's node of a first-game step on an object, with the view the guide draws over its mask.</summary>
        static TutorialItem TutorialNode(GameObject target, GuideStepType step)
        {
            var node = target.AddComponent<TutorialItem>();
            node.stage = GuideStageType.FirstGame;
            node.step = step;
            node.view = UI(target, "TutorialView").transform;
            return node;
        }
    }

    /// <summary>A button of a scene: a tap on it runs its click, as Button.onClick does.</summary>
    public class TapButton : MonoBehaviour, IPointerDownHandler
    {
        public System.Action onClick;

        public void OnPointerDown(PointerEventData eventData)
        {
            onClick();
        }
    }
}
