// Part of the stand-in for Unity's player: the Logo scene (the splash logos, then the title).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    static partial class Scenes
    {
        internal static void Logo()
        {
            var scene = Make("LogoScene").AddComponent<DontDestroyOnLoadScene>();
            foreach (string name in new[] { "logo_0", "logo_1" })
            {
                // Both start clear; the script fades each one in and out.
                var logo = Make(name, scene.gameObject).AddComponent<Image>();
                logo.color = new Color(1, 1, 1, 0);
                Set(scene, name, logo);
            }
        }
    }
}
