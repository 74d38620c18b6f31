using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Boots the game as the host does, each run on its own save folder.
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
            EngineHost.Start("Start");
            Assert.True(EngineHost.RunUntil(() => EngineHost.IsLoaded("MainMenu")), "main menu not reached");
        }

        public static void Frames(int count = 2)
        {
            EngineHost.RunFrames(count);
        }
    }
}
