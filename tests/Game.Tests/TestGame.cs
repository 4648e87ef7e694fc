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

        /// <summary>
        /// Starts the player at a scene with a save folder of its own (the same one again when given).
        /// </summary>
        public static string Boot(string scene, string dataFolder = null)
        {
            dataFolder = dataFolder ?? Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataFolder);
            output = new StringWriter();
            Console.SetOut(output);
            GamePlayer.Boot(scene);
            return dataFolder;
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
}
