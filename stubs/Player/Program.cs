// Part of the stand-in for Unity's player: boots a scene and feeds it the commands read from stdin.
using System;

namespace Player
{
    static class Program
    {
        static void Main(string[] args)
        {
            GamePlayer.Boot(args.Length > 0 ? args[0] : "Logo");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string output = GamePlayer.Run(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
            // Unity writes PlayerPrefs to disk when the application quits.
            UnityEngine.PlayerPrefs.Save();
        }
    }
}
