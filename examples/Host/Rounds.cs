// Plays a round from the main menu and prints, once a second, what the round's screen shows.
using System;
using Dravetix.ColorRoad;
using UnityEngine;

namespace Host
{
    public static class Rounds
    {
        public static void Solo()
        {
            Console.WriteLine("Solo round, with the speed power-up");
            if (!Play.StartRound("EnterSoloGame", "SpeedUpPowerUp"))
            {
                Console.WriteLine("The round did not load.");
                return;
            }
            var timer = UnityEngine.Object.FindObjectOfType<RoundTimer>();
            EngineHost.RunUntil(() => timer.isStart);
            Play.HoldJoystickToward(new Vector3(1, 0, 0));
            while (!timer.isGameOver)
            {
                EngineHost.RunFor(1f);
                Console.WriteLine("  {0}  level {1}  progress {2:P0}  eaten {3}",
                    Play.Read("GameMenuViewModel.RoundTime"), ScoreViewModel.Instance.PlayerLevel,
                    Play.Read("SoloGameViewModel.Progress"), Play.Read("GameMenuViewModel.EatCount"));
            }
            Play.ReleaseJoystick();
            EngineHost.RunFor(2f);
            foreach (SoloRewardItemModel tier in (Dravetix.DataBinding.ObservableList<SoloRewardItemModel>)Play.Read("SoloGameViewModel.RewardList"))
            {
                if (tier.IsSelected) Console.WriteLine("Settled the {0:P0} tier: +{1} gold, +{2} exp", tier.ProgressValue, tier.CurrencyCount, tier.ExpCount);
            }
            Console.WriteLine("Saved: gold {0}, total exp {1}", PlayerCharacter.Instance.Gold, PlayerCharacter.Instance.TotalExp);
            Play.Press("SoloGameViewModel.ExitGame");
            EngineHost.RunUntil(() => EngineHost.IsLoaded("MainMenu"));
            Console.WriteLine("Back in the main menu");
        }
    }
}
