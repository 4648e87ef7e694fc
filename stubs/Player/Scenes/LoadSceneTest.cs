// Part of the stand-in for Unity's player: the LoadSceneTest tool scene (A/B/Y/X load a scene).
namespace Player
{
    static partial class Scenes
    {
        internal static void LoadSceneTest()
        {
            Make("LoadSceneTest").AddComponent<global::LoadSceneTest>();
        }
    }
}
