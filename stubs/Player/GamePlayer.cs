// Part of the stand-in for Unity's player: boot, the frame loop driven by commands, and the text dump.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Frames are stepped here by calling Engine.Frame, once at boot and then as often as each
    /// command asks; Unity's player steps them in real time.
    /// </summary>
    public static class GamePlayer
    {
        public static void Boot(string scene = "Logo")
        {
            Engine.Reset();
            Engine.SceneSetup = Scenes.Setup;
            Engine.Build(() =>
            {
                // The kept objects of Unity's first scene; each script calls DontDestroyOnLoad itself.
                Scenes.Make("InputManager").AddComponent<InputManager>();
                Scenes.Make("AssetLoader").AddComponent<AssetLoader>();
                Scenes.Make("AchievementManager").AddComponent<Ixlevia.AchievementManager>();
                Scenes.Make("SteamManager").AddComponent<SteamManager>();
                SteamUserStats.SetUpAchievements(Enumerable.Range(1, 10).Select(i => "ACHIEVEMENT_" + i).ToArray());
                PlayerAssets.Register();
            });
            SceneManager.LoadScene(scene);
            Engine.Frame();
        }

        public static string Run(string command)
        {
            string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0] == "quit")
            {
                return "";
            }
            int n;
            switch (words[0])
            {
                case "dump":
                    if (words.Length == 1)
                    {
                        return Dump();
                    }
                    break;
                case "wait":
                    if (words.Length == 2 && int.TryParse(words[1], out n))
                    {
                        Frames(n);
                        return "";
                    }
                    break;
                case "axis":
                    float value;
                    if (words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        Input.SetAxis(words[1], value);
                        return "";
                    }
                    break;
                case "hold":
                    // A key name may contain spaces, so the last word is the frame count: hold
                    // joystick button 0 5 holds joystick button 0 for 5 frames.
                    if (words.Length >= 3 && int.TryParse(words[words.Length - 1], out n)
                        && Press(string.Join(" ", words, 1, words.Length - 2), n))
                    {
                        return "";
                    }
                    break;
                default:
                    if (Press(string.Join(" ", words), 1))
                    {
                        return "";
                    }
                    break;
            }
            return "error: unknown command: " + command.Trim();
        }

        public static string Dump()
        {
            var text = new StringBuilder();
            foreach (GameObject root in Engine.RootObjects())
            {
                Dump(root.transform, 0, text);
            }
            return text.ToString().TrimEnd('\n');
        }

        // Holds the key for the given frames, then releases it for one frame; false for an unknown key.
        static bool Press(string key, int frames)
        {
            bool button = key.StartsWith("joystick button ");
            if (!button && !Enum.IsDefined(typeof(KeyCode), key))
            {
                return false;
            }
            // A press advances frames + 1 frames in all, so a bare key command holds for one frame
            // and releases it in the next.
            Hold(key, button, true);
            Frames(frames);
            Hold(key, button, false);
            Frames(1);
            return true;
        }

        static void Hold(string key, bool button, bool held)
        {
            if (button)
            {
                Input.SetButton(key, held);
            }
            else
            {
                Input.SetKey(Enum.Parse<KeyCode>(key), held);
            }
        }

        static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Engine.Frame();
            }
        }

        static void Dump(Transform t, int depth, StringBuilder text)
        {
            GameObject go = t.gameObject;
            // A disabled Canvas draws nothing under it.
            Canvas canvas = go.GetComponent<Canvas>();
            if (!go.activeSelf || go.hideFlags == HideFlags.HideAndDontSave || go.name.StartsWith("[") || (canvas != null && !canvas.enabled))
            {
                return;
            }
            Vector3 p = t.position;
            text.Append(' ', depth * 2).Append(go.name).Append(" (").Append(Round(p.x)).Append(", ").Append(Round(p.y)).Append(')');
            var label = go.GetComponent<Text>();
            if (label != null)
            {
                text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
                Alpha(label.color.a, text);
            }
            var image = go.GetComponent<Image>();
            if (image != null)
            {
                Sprite(image.sprite, text);
                Alpha(image.color.a, text);
            }
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                Sprite(sprite.sprite, text);
                Alpha(sprite.color.a, text);
            }
            var group = go.GetComponent<CanvasGroup>();
            if (group != null)
            {
                Alpha(group.alpha, text);
            }
            foreach (AudioSource source in go.GetComponents<AudioSource>())
            {
                if (source.isPlaying && source.clip != null)
                {
                    text.Append(" play ").Append(source.clip.name).Append(' ').Append(Number(source.volume));
                }
            }
            text.Append('\n');
            for (int i = 0; i < t.childCount; i++)
            {
                Dump(t.GetChild(i), depth + 1, text);
            }
        }

        static void Sprite(Sprite sprite, StringBuilder text)
        {
            if (sprite != null)
            {
                text.Append(" [").Append(sprite.name).Append(']');
            }
        }

        static void Alpha(float alpha, StringBuilder text)
        {
            if (alpha < 1)
            {
                text.Append(" a=").Append(Number(alpha));
            }
        }

        static string Number(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        static int Round(float value)
        {
            // Midpoints round away from zero, so 2.5 prints 3 and -2.5 prints -3, where
            // Math.Round's default would give 2 and -2.
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }
    }
}
