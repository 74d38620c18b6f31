// Plays a round from the main menu and prints, once a second, what the round's screen shows.
using System;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using UnityEngine;

namespace Host
{
    public static class Rounds
    {
        public static void Play(string mode)
        {
            // Solo gets the speed-up power-up, and the other modes get the scale-up.
            var powerUp = mode == "solo" ? "SpeedUpPowerUp" : "ScaleUpPowerUp";
            Console.WriteLine("{0} round, with the power-up {1}", mode, powerUp);
            // "solo" and "normal" pick their own command. Any other mode, such as "royale", picks
            // the battle command.
            var command = mode == "solo" ? "EnterSoloGame" : mode == "normal" ? "EnterGame" : "EnterBattleGame";
            if (!Host.Play.StartRound(command, powerUp))
            {
                Console.WriteLine("The round did not load.");
                return;
            }
            var timer = UnityEngine.Object.FindObjectOfType<RoundTimer>();
            // Steering starts only once the timer reports the round has started, after its ready
            // phase.
            EngineHost.RunUntil(() => timer.isStart);
            // In solo, the joystick is held toward +x once for the whole round, the direction the
            // rows of standing items run.
            if (mode == "solo") Host.Play.HoldJoystickToward(new Vector3(1, 0, 0));
            while (!timer.isGameOver && !EngineHost.HasQuit)
            {
                // In the other modes, SteerToPrey releases the joystick and aims again once per
                // second, at the prey nearest at that moment.
                if (mode != "solo") Host.Play.SteerToPrey();
                EngineHost.RunFor(1f);
                // The loop also stops when the timer is still running but the game menu no longer
                // reports ready, so no line is printed for that second.
                if (!timer.isGameOver && !GameMenuViewModel.Instance.IsReady) break;
                Console.Write("  {0}  level {1}  rank {2}  eaten {3}", Read("GameMenuViewModel.RoundTime"),
                    ScoreViewModel.Instance.PlayerLevel, ScoreViewModel.Instance.PlayerRank, Read("GameMenuViewModel.EatCount"));
                if (mode == "solo") Console.Write("  progress {0:P0}", Read("SoloGameViewModel.Progress"));
                if (mode == "royale") Console.Write("  holes left {0}", Read("BattleRoyaleViewModel.HoleCount"));
                Console.WriteLine();
            }
            Host.Play.ReleaseJoystick();
            // After the joystick is released, two seconds run so that the settlement can appear
            // before it is read.
            EngineHost.RunFor(2f);
            Settlement(mode);
            Console.WriteLine("Saved: gold {0}, total exp {1}", PlayerCharacter.Instance.Gold, PlayerCharacter.Instance.TotalExp);
            // Each mode leaves through a different screen's command. Normal uses the game menu's
            // BackMainMenu.
            Host.Play.Press(mode == "solo" ? "SoloGameViewModel.ExitGame" : mode == "royale" ? "BattleRoyaleViewModel.ExitGame" : "GameMenuViewModel.BackMainMenu");
            EngineHost.RunUntil(() => EngineHost.IsLoaded("MainMenu"));
            Console.WriteLine("Back in the main menu");
        }

        /// <summary>
        /// This is shorthand for Play.Read, the way a view reads a bound property.
        /// </summary>
        static object Read(string path) { return Host.Play.Read(path); }

        /// <summary>
        /// In solo, only the selected reward tier is printed. In royale, one line gives the rank
        /// and rewards. In normal, every reward row is printed, followed by the player's rank.
        /// </summary>
        static void Settlement(string mode)
        {
            if (mode == "solo")
            {
                foreach (SoloRewardItemModel tier in (ObservableList<SoloRewardItemModel>)Read("SoloGameViewModel.RewardList"))
                {
                    if (tier.IsSelected) Console.WriteLine("Settled the {0:P0} tier: +{1} gold, +{2} exp", tier.ProgressValue, tier.CurrencyCount, tier.ExpCount);
                }
            }
            else if (mode == "royale")
            {
                Console.WriteLine("Settled rank {0} ({1}): +{2} gold, +{3} exp", Read("BattleRoyaleViewModel.Rank"), Read("BattleRoyaleViewModel.KillInfo"),
                    Read("BattleRoyaleViewModel.GoldCount"), Read("BattleRoyaleViewModel.ExpCount"));
            }
            else
            {
                foreach (PlayerRewardModel row in (ObservableList<PlayerRewardModel>)Read("ScoreViewModel.RewardList"))
                {
                    Console.WriteLine("  {0}. {1}  score {2}  +{3} gold", row.RankNumber, row.PlayerName, row.Score, row.RewardNumber);
                }
                Console.WriteLine("Settled rank {0}", ScoreViewModel.Instance.PlayerRank);
            }
        }
    }
}
