// Part of the stand-in for Unity's player: the prefabs and assets that code loads by path.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    static class PlayerAssets
    {
        /// <summary>Call inside Engine.Build, so no Awake runs on the templates.</summary>
        public static void Register()
        {
            Prefab("Prefabs/SavedataManager").AddComponent<SavedataManager>();
            Prefab("Prefabs/InputManager").AddComponent<InputManager>();

            // SceneLoader instantiates its FadeCanvas (a separate prefab) and fades the Image under it.
            var fadeCanvas = Scenes.Make("FadeCanvas");
            var fade = Scenes.Make("Fade", fadeCanvas).AddComponent<Image>();
            fade.color = new Color(0, 0, 0, 0);
            Engine.MakePrefab(fadeCanvas);
            Scenes.Set(Prefab("Prefabs/SceneLoader").AddComponent<SceneLoader>(), "FadeCanvas", fadeCanvas.AddComponent<Canvas>());

            GameObject sound = Prefab("audio/SoundManager");
            var soundManager = sound.AddComponent<SoundManager>();
            Scenes.Set(soundManager, "bgmSource", sound.AddComponent<AudioSource>());
            Scenes.Set(soundManager, "seSource", sound.AddComponent<AudioSource>());

            var soundData = ScriptableObject.CreateInstance<SoundData>();
            soundData.bgmClips = Clips(typeof(BgmName));
            soundData.seClips = Clips(typeof(SeName));
            Resources.Register("audio/SoundData", soundData);

            GameObject card = Prefab("ingame/Card");
            card.AddComponent<SpriteRenderer>();
            card.AddComponent<Card>();
            Prefab("ingame/DummyCard").AddComponent<SpriteRenderer>();
            Prefab("ingame/clear_dialog").AddComponent<Animator>();
            Prefab("ingame/clear_logo").AddComponent<Animator>();
            Prefab("ingame/particle_paper").AddComponent<ParticleSystem>();
            Prefab("ingame/particle_shine_clear").AddComponent<ParticleSystem>();
            Prefab("ingame/effect_put").AddComponent<RectTransform>();
            Prefab("title/title_logo_prefab");
            Prefab("start/start_clear_medal").AddComponent<Animator>();
            Prefab("start/start_clear_medal_new").AddComponent<Animator>();

            // Each set's sprites are named after the set (set_2/spade_12), so a dump shows the theme.
            foreach (string set in new[] { "0", "1", "2", "3", "t" })
            {
                string folder = "set_" + set + "/";
                var sprites = ScriptableObject.CreateInstance<CardSprites>();
                sprites.heart = Ranks(folder + "heart");
                sprites.dia = Ranks(folder + "dia");
                sprites.spade = Ranks(folder + "spade");
                sprites.club = Ranks(folder + "club");
                sprites.reversed = Blank(folder + "reversed");
                Resources.Register(folder + "CardSet_" + set, sprites);
            }
        }

        // The prefab's root, named after the file; registered now, filled in by the caller.
        static GameObject Prefab(string path)
        {
            var go = Scenes.Make(path.Substring(path.LastIndexOf('/') + 1));
            Resources.Register(path, go);
            return go;
        }

        static AudioClip[] Clips(Type names)
        {
            string[] values = Enum.GetNames(names);
            var clips = new AudioClip[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // With 44100 samples at 44100 Hz each clip lasts one second, and it carries the
                // enum member's name, so a dump shows what plays.
                clips[i] = AudioClip.Create(values[i], 44100, 1, 44100, false);
            }
            return clips;
        }

        static Sprite[] Ranks(string suit)
        {
            var sprites = new Sprite[13];
            for (int i = 0; i < 13; i++)
            {
                // Index i holds rank i + 1, so heart[0] is named heart_1 and heart[12] heart_13,
                // each under the set's folder prefix.
                sprites[i] = Blank(suit + "_" + (i + 1));
            }
            return sprites;
        }

        static Sprite Blank(string name)
        {
            // All card art is a 1-by-1 texture, so sprites differ only by name.
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
