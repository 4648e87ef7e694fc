// Stand-in for UnityEngine (Unity engine): rendering, audio and animation components, UI (UnityEngine.UI) and BlurOptimized.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public enum SpriteDrawMode
    {
        Sliced = 1
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public SpriteDrawMode drawMode;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1f, 1f);
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    /// <summary>
    /// This stub has no members, unlike Unity's ParticleSystem, which scripts can Play, Stop and
    /// configure through its modules.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
    }

    /// <summary>
    /// Play(state) starts a state; normalizedTime advances with game time, taking every state as
    /// 1 s long.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> stateNames = new Dictionary<int, string>();

        [NonSerialized]
        private string stateName = string.Empty;
        [NonSerialized]
        private float normalizedTime;

        /// <summary>A stable hash (FNV-1a) of a state name; Play(hash) finds the name again.</summary>
        internal static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            stateNames[(int)hash] = name;
            return (int)hash;
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            Play(stateNames.TryGetValue(stateNameHash, out string n) ? n : stateNameHash.ToString(CultureInfo.InvariantCulture), layer, normalizedTime);
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(stateName, normalizedTime);
        }

        internal void Tick(float deltaTime)
        {
            if (enableCalled)
            {
                normalizedTime += deltaTime;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;
        private readonly float time;

        internal AnimatorStateInfo(string stateName, float normalizedTime)
        {
            this.stateName = stateName;
            time = normalizedTime;
        }

        public float normalizedTime
        {
            get { return time; }
        }

        public int shortNameHash
        {
            get { return Animator.StringToHash(stateName); }
        }
    }

    /// <summary>
    /// Plays nothing: clip time advances with frames and a non-looping clip stops after its
    /// length. PlayOneShot prints "[se] clip volume v".
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized]
        private bool playing;
        [NonSerialized]
        private float playTime;

        public bool isPlaying
        {
            get { return playing; }
        }

        /// <summary>
        /// Read-only in this stub; in Unity, AudioSource.time can also be set to seek within the
        /// clip.
        /// </summary>
        public float time
        {
            get { return playTime; }
        }

        /// <summary>Starts the clip at once (nothing is scheduled).</summary>
        public void PlayScheduled(double time)
        {
            playing = clip != null;
            playTime = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            Console.Out.WriteLine("[se] " + clip.name + " volume " + volume.ToString("0.###", CultureInfo.InvariantCulture));
        }

        internal void Tick(float deltaTime)
        {
            if (!playing || clip == null)
            {
                return;
            }
            playTime += deltaTime;
            if (playTime >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    playTime %= clip.length;
                }
                else
                {
                    playing = false;
                    playTime = 0f;
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Added to an object, a Graphic turns its Transform into a RectTransform (as in Unity).</summary>
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize = 14;
        public float lineSpacing = 1f;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public float spacing;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>LoadScene takes effect at the end of the frame (see Engine).</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : UnityEngine.Behaviour
    {
    }
}
