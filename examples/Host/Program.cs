// Starts the game as the player does: loads the "Start" scene and runs frames until the main menu
// is up, then shows what the menu shows of the player and quits.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0)
            {
                EngineHost.PersistentDataPath = args[0];
            }

            Scenes.RegisterAll();
            EngineHost.Start("Start");
            if (!EngineHost.RunUntil(() => EngineHost.IsLoaded("MainMenu")))
            {
                Console.WriteLine("The main menu was not reached.");
                return 1;
            }

            var player = PlayerCharacter.Instance;
            var unlocked = BagManager.Instance.UnlockItemDictionary.Values.Where(i => i.IsUnlock).Select(i => i.ItemID);
            Console.WriteLine("Main menu");
            Console.WriteLine("  Player:  {0} ({1})", player.PlayerName, player.PlayerMsg.UserID);
            Console.WriteLine("  Level:   {0}, exp {1}/{2}", player.Level, player.PlayerMsg.CurrentLevelExp, player.NextLevelExp);
            Console.WriteLine("  Gold:    {0}", player.Gold);
            Console.WriteLine("  Avatar:  {0}", player.CurrentAvatar);
            Console.WriteLine("  Unlocked: {0}", string.Join(", ", unlocked));
            Console.WriteLine("  Started: {0}", player.LastStartGameTime);

            EngineHost.Quit();
            return EngineHost.Errors.Count == 0 ? 0 : 1;
        }
    }
}
