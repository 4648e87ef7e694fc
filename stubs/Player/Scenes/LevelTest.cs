// Part of the stand-in for Unity's player: the LevelTest tool scene (endless deck generation).
namespace Player
{
    static partial class Scenes
    {
        internal static void LevelTest()
        {
            Make("LevelTest").AddComponent<global::LevelTest>();
        }
    }
}
