using System;
using System.IO;
using Player;
using Xunit;

// The engine stand-in keeps one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs the game through the player as a person would, and collects what it prints.
    /// </summary>
    public static class TestGame
    {
        private static StringWriter output = new StringWriter();

        private static readonly string tempRoot = Directory.CreateTempSubdirectory("spider-tests-").FullName;

        /// <summary>
        /// A new empty folder under this test run's temp folder, which is deleted when the run ends.
        /// </summary>
        public static string TempFolder()
        {
            return Directory.CreateDirectory(Path.Combine(tempRoot, Path.GetRandomFileName())).FullName;
        }

        internal static void DeleteTempFolders()
        {
            Directory.Delete(tempRoot, true);
        }

        /// <summary>
        /// Starts the player at a scene with a save folder of its own (the same one again when given).
        /// </summary>
        public static string Boot(string scene, string dataFolder = null)
        {
            dataFolder = dataFolder ?? TempFolder();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataFolder);
            output = new StringWriter();
            Console.SetOut(output);
            GamePlayer.Boot(scene);
            return dataFolder;
        }

        /// <summary>
        /// Boots the scene on save data written beforehand through the game's SavedataManager; returns the save folder.
        /// </summary>
        public static string BootWithSave(string scene, Action<SavedataManager> write)
        {
            string folder = Boot(scene);
            SavedataManager save = SavedataManager.GetSavedataManager();
            write(save);
            save.ConfirmSave();
            return Boot(scene, folder);
        }

        /// <summary>
        /// Runs player commands (keys, waits); returns the dump of the last one if it is "dump".
        /// </summary>
        public static string Run(params string[] commands)
        {
            string last = "";
            foreach (string command in commands)
            {
                last = GamePlayer.Run(command);
                Assert.DoesNotContain("error:", last);
            }
            return last;
        }

        /// <summary>
        /// All the game printed since Boot (Debug.Log, sounds, achievements); no exception may be among it.
        /// </summary>
        public static string Log()
        {
            string log = output.ToString();
            Assert.DoesNotContain("Exception", log);
            return log;
        }
    }

    /// <summary>
    /// Every test class is in this collection, so the run's temp folder is deleted once all of them
    /// have run (a ProcessExit handler comes too late: the test host is stopped right after the run).
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameCollection.TempFolders>
    {
        public sealed class TempFolders : IDisposable
        {
            public void Dispose()
            {
                TestGame.DeleteTempFolders();
            }
        }
    }
}
