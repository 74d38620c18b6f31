using System;
using System.IO;
using Dravetix.DataBinding;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Boots the game as the host does, each run on its own save folder, and plays the menu's
    /// buttons and fields through the binding paths that the views use.
    /// </summary>
    public static class GameRun
    {
        static bool registered;

        public static string NewSaveFolder()
        {
            return Path.Combine(Path.GetTempPath(), "hole-tests", Guid.NewGuid().ToString("N"));
        }

        /// <summary>Quits a running game, then boots to the main menu on the given save folder.</summary>
        public static void Boot(string saveFolder)
        {
            if (!registered)
            {
                Scenes.RegisterAll();
                registered = true;
            }
            EngineHost.Quit();
            EngineHost.PersistentDataPath = saveFolder;
            EngineHost.SetRandomSeed(1);
            EngineHost.Start("Start");
            Assert.True(EngineHost.RunUntil(() => EngineHost.IsLoaded("MainMenu")), "main menu not reached");
        }

        public static void Frames(int count = 3)
        {
            EngineHost.RunFrames(count);
        }

        /// <summary>Boots to the main menu and lets its view models start.</summary>
        public static void BootToMenu(string saveFolder = null)
        {
            Boot(saveFolder ?? NewSaveFolder());
            Frames();
        }

        /// <summary>Changes a stopped game's save, as an earlier play would have left it.</summary>
        public static void EditSave(string saveFolder, Action<Dravetix.ColorRoad.Player, Dravetix.ColorRoad.Inventory> edit)
        {
            EngineHost.Quit();
            EngineHost.PersistentDataPath = saveFolder;
            var database = Dravetix.ColorRoad.DatabaseService.Instance;
            database.Load();
            edit(database.FindPlayer(), database.FindInventory());
            database.Update(database.FindPlayer());
            database.Update(database.FindInventory());
            database.Shutdown();
        }

        public static bool Press(string path) { return Play.Press(path); }

        public static void Enter(string path, object value) { Play.Enter(path, value); }

        public static object Read(string path) { return Play.Read(path); }
    }

    /// <summary>What the tests of a round look at: its clock, the player's hole and its boxes.</summary>
    public abstract class RoundTests
    {
        protected static RoundTimer Timer { get { return UnityEngine.Object.FindObjectOfType<RoundTimer>(); } }

        protected static PlayerController Hole { get { return ScoreViewModel.Instance.player; } }

        protected static bool BoxOpen(string name)
        {
            return UnityEngine.Object.FindObjectOfType<Dravetix.UI.MessageBoxManager>().transform.Find(name).gameObject.activeSelf;
        }

        /// <summary>Boots, starts a round with the mode's button and the power-up (or none), and waits out the ready countdown.</summary>
        protected static void StartRound(string modeCommand, string powerUp = null)
        {
            GameRun.BootToMenu();
            Assert.True(Play.StartRound(modeCommand, powerUp));
            Assert.True(EngineHost.RunUntil(() => Timer.isStart));
        }
    }
}
