// Part of the stand-in for Unity's player: scene setup of HowToPlay (rule and controls tabs).
namespace Player
{
    static partial class Scenes
    {
        internal static void HowToPlay()
        {
            Footer();
            // The same guide that Tutorial and the pause menu show, here open from the start.
            var scene = HowTo<HowToPlayScene>();
            scene.gameObject.name = "HowToPlayScene";
            scene.gameObject.SetActive(true);
        }
    }
}
