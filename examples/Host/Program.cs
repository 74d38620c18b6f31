// Starts the game as the player does: loads the "Start" scene and runs frames until the main menu
// is up, then shows what the menu shows of the player and quits. When the game server (its
// stand-in) answers at Scenes.ServerAddress:ServerPort, it first logs in, lets one cloud sync go
// and logs out.
using System;
using System.Linq;
using System.Threading;
using Dravetix.ColorRoad;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string mode = null;
            foreach (var arg in args)
            {
                if (arg == "solo" || arg == "normal" || arg == "royale") mode = arg;
                else EngineHost.PersistentDataPath = arg;
            }

            Scenes.RegisterAll();
            EngineHost.Start("Start");
            if (!EngineHost.RunUntil(() => EngineHost.IsLoaded("MainMenu")))
            {
                Console.WriteLine("The main menu was not reached.");
                return 1;
            }
            EngineHost.RunFrames(2);

            var player = PlayerCharacter.Instance;
            var unlocked = BagManager.Instance.UnlockItemDictionary.Values.Where(i => i.IsUnlock).Select(i => i.ItemID);
            Console.WriteLine("Main menu");
            Console.WriteLine("  Player:  {0} ({1})", player.PlayerName, player.PlayerMsg.UserID);
            Console.WriteLine("  Level:   {0}, exp {1}/{2}", player.Level, player.PlayerMsg.CurrentLevelExp, player.NextLevelExp);
            Console.WriteLine("  Gold:    {0}", player.Gold);
            Console.WriteLine("  Avatar:  {0}", player.CurrentAvatar);
            Console.WriteLine("  Unlocked: {0}", string.Join(", ", unlocked));
            Console.WriteLine("  Started: {0}", player.LastStartGameTime);

            var session = ConnectionController.Instance.SessionController;
            if (RunInRealTime(() => session.CurrentState == SessionController.SessionState.Logout, 2f))
            {
                session.Login();
                RunInRealTime(() => session.CurrentState == SessionController.SessionState.Login, 5f);
                Console.WriteLine("  Session: {0}, {1}", session.CurrentState, LocalServerService.Instance.Mode);
                RunInRealTime(() => false, CloudStorageService.Instance.syncPeriod + 5f);
                session.Logout();
                RunInRealTime(() => session.CurrentState == SessionController.SessionState.Logout, 5f);
            }
            Console.WriteLine("  Session: {0}, {1}", session.CurrentState, LocalServerService.Instance.Mode);

            if (mode != null)
            {
                Rounds.Play(mode);
            }

            EngineHost.Quit();
            return EngineHost.Errors.Count == 0 ? 0 : 1;
        }

        /// <summary>Runs frames no faster than the network answers, until done or the game time is over.</summary>
        static bool RunInRealTime(Func<bool> done, float seconds)
        {
            return EngineHost.RunUntil(() => { Thread.Sleep(1); return done(); }, (int)(seconds / EngineHost.FrameTime));
        }
    }
}
