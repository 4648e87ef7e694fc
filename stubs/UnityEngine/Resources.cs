// Stand-in for UnityEngine (Unity engine): Resources, AssetBundle and the asset types (Sprite, Texture2D, Font, AudioClip, TextAsset).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Load returns what the player registered under the path. An unregistered path asked as
    /// Sprite or Font (the art the scripts load by path) gives a blank placeholder named after the
    /// path (the same object on each call); anything else gives null.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        /// <summary>Engine-internal: a GameObject registered becomes a prefab template (see Engine).</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                Engine.MakePrefab(go);
            }
            registered[path] = asset;
        }

        internal static void Reset()
        {
            registered.Clear();
            placeholders.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (registered.TryGetValue(path, out Object asset) && Object.IsAlive(asset))
            {
                if (systemTypeInstance.IsInstanceOfType(asset))
                {
                    return asset;
                }
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return go.GetComponent(systemTypeInstance);
                }
            }
            return Placeholder(path, systemTypeInstance);
        }

        private static Object Placeholder(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (placeholders.TryGetValue(key, out Object existing))
            {
                return existing;
            }
            Object made;
            if (type == typeof(Sprite))
            {
                made = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Font))
            {
                made = new Font();
            }
            else
            {
                return null;
            }
            made.name = path;
            placeholders[key] = made;
            return made;
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded at this call and held here, whereas Unity's LoadAsync fills the
            // request's asset over later frames.
            return new ResourceRequest(Load(path, type));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private readonly Object loaded;

        internal ResourceRequest(Object loaded)
        {
            this.loaded = loaded;
        }

        public Object asset
        {
            get { return loaded; }
        }
    }

    /// <summary>No bundles ship and none can be read: loading one always gives null.</summary>
    public sealed class AssetBundle : Object
    {
        private AssetBundle()
        {
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return null;
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            return new AssetBundleCreateRequest();
        }

        public Object[] LoadAllAssets()
        {
            return new Object[0];
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new AssetBundleRequest();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return null;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle
        {
            get { return null; }
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset
        {
            get { return null; }
        }

        public Object[] allAssets
        {
            get { return new Object[0]; }
        }
    }

    //--------------------------------------------------------------------------
    //  Asset types
    //--------------------------------------------------------------------------

    public sealed class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>Takes the size from a PNG's IHDR chunk (no pixels are decoded).</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is read here. JPEG bytes, which Unity's LoadImage also decodes, give
            // false, and the texture keeps its earlier size.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 0x50 || data[2] != 0x4E || data[3] != 0x47)
            {
                return false;
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public enum SpriteMeshType
    {
        Tight = 1
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            // Of the layout arguments, only rect is kept. Pivot, pixelsPerUnit, extrude and
            // meshType are ignored, while a Unity Sprite reports its pivot and pixelsPerUnit.
            var sprite = new Sprite();
            sprite.rect = rect;
            sprite.name = texture != null ? texture.name : string.Empty;
            return sprite;
        }
    }

    public sealed class Font : Object
    {
    }

    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip();
            clip.name = name;
            clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    /// <summary>Only comes from asset bundles, and none ship: never made.</summary>
    public sealed class TextAsset : Object
    {
        private TextAsset()
        {
        }

        public byte[] bytes
        {
            get { return new byte[0]; }
        }
    }
}
