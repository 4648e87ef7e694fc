/*
 * Loads a path from three sources in turn: an asset bundle named after the path's directory, then
 * a file under streaming assets, then Resources. Results are cached in two dictionaries keyed by
 * path, one for Unity objects and one for raw bytes. Load steps each source's enumerator once and
 * returns the cached result. LoadAsync runs the same sources as a coroutine and hands back a
 * LoadHandler that can be yielded on or given callbacks. A source that finds the path stores it
 * and calls ExitLoading, which drops the handler from loadingList and runs its callbacks; when
 * every source misses, ExitLoading retries synchronously before giving up. All static members go
 * through the instance in body, so one AssetLoader must have run Awake first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// asset_bundle、StreamingAssets、Resourcesの順に読み込みを行います。
/// Get(path)     : 読み込んだファイルを取り出す
/// Pull(path)    : 読み込んだファイルを取り出して削除する
/// Remove(path)  : 読み込んだファイルを削除する
/// RemoveAll     : 読み込んだファイルを全て削除する
/// </summary>
public class AssetLoader : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake. Static members dereference it, so calling them before
    /// that throws a NullReferenceException.
    /// </summary>
    public static AssetLoader body;

    /// <summary>
    /// Handlers whose load is in progress; _Load and _LoadAsync add them and ExitLoading removes
    /// them. LoadAsync hands back an entry with the same path instead of starting a second load,
    /// and isLoading, IsLoading and LoadHandler.keepWaiting read this list.
    /// </summary>
    private List<ILoadHandler> loadingList = new List<ILoadHandler>(8);

    /// <summary>
    /// Cache of Unity objects, keyed either by the requested path or by bundle directory plus asset
    /// name. IsLoaded looks in both this cache and _loadedBinaries.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> _loadedAssets = new Dictionary<string, UnityEngine.Object>();
    /// <summary>
    /// Raw bytes from streaming-asset files and from TextAssets found in bundles; Get serves byte[]
    /// and string requests from here.
    /// </summary>
    private Dictionary<string, byte[]> _loadedBinaries = new Dictionary<string, byte[]>();
    /// <summary>
    /// Bundles opened so far, matched by name on later requests, so a bundle is read from disk once
    /// until ClearAssetBundleReferences unloads them.
    /// </summary>
    private List<AssetBundle> referencedBundles = new List<AssetBundle>();
    /// <summary>
    /// Scratch key list that RemoveStartWith clears and refills on each call; keys are collected
    /// first because a Dictionary cannot be changed while it is being enumerated.
    /// </summary>
    private List<string> removeKeys = new List<string>();

    /// <summary>
    /// Returns the live dictionary itself, so changes made through it affect IsLoaded and Get
    /// directly.
    /// </summary>
    public static Dictionary<string, UnityEngine.Object> loadedAssets { get { return body._loadedAssets; } }
    public static Dictionary<string, byte[]> loadedBinaries { get { return body._loadedBinaries; } }

    //--------------------------------------------------------------------------
    //
    //  Life cycle
    //
    //--------------------------------------------------------------------------

    private void Awake()
    {
        // The first instance to wake claims body; later instances leave it alone and destroy
        // themselves in Start.
        if (body == null)
        {
            body = this;
        }
    }

    private void Start()
    {
        if (body == this)
        {
            // Keeps the loader and its caches alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // Only the registered instance clears body, so destroying a duplicate does not detach the
        // live loader.
        if (body == this) body = null;
    }

    //--------------------------------------------------------------------------
    //
    //  Functions
    //
    //--------------------------------------------------------------------------

    public static bool isLoading { get { return body.loadingList.Count > 0; } }

    /// <summary>
    /// With T as UnityEngine.Object, the Resources source swaps a Texture2D for the Sprite at the
    /// same path.
    /// </summary>
    public static UnityEngine.Object Load(string path)
    {
        return Load<UnityEngine.Object>(path);
    }

    /// <summary>
    /// Load Asset or Bundle.
    /// </summary>
    /// <param name="path">
    /// e.g) Assets/Resources/textasset.bytes => textasset/textasset
    /// </param>
    /// <returns>The StartCoroutine handler.</returns>
    public static LoadHandler<UnityEngine.Object> LoadAsync(string path)
    {
        return LoadAsync<UnityEngine.Object>(path);
    }

    public static T Load<T>(string path) where T : class
    {
        return Load(new LoadHandler<T>(path));
    }

    public static LoadHandler<T> LoadAsync<T>(string path) where T : class
    {
        return LoadAsync(new LoadHandler<T>(path));
    }

    /// <summary>
    /// A path that is already cached returns at once, without touching any source and without
    /// running callbacks. The value is read through Get, so a type mismatch gives null: a path
    /// cached as bytes from a streaming file returns null for Load&lt;Sprite&gt;.
    /// </summary>
    public static T Load<T>(LoadHandler<T> handler) where T : class
    {
        if (!handler.isLoaded)
        {
            // _Load runs every source synchronously and returns null when none of them has the
            // path.
            return body._Load<T>(handler);
        }
        else
        {
            handler.isDone = true;
            return handler.asset;
        }
    }

    public static LoadHandler<T> LoadAsync<T>(LoadHandler<T> handler) where T : class
    {
        // An in-flight load of the same path is shared. The cast gives null when that handler was
        // made for another T, and in that case the passed handler is not started.
        foreach (var load in body.loadingList)
        {
            if (load.path == handler.path)
            {
                return load as LoadHandler<T>;
            }
        }
        if (!handler.isLoaded)
        {
            // StartCoroutine runs _LoadAsync up to its first yield before returning; Start then
            // stores the Coroutine so that ExitLoading can stop it.
            handler.Start(body.StartCoroutine(body._LoadAsync(handler)));
        }
        else
        {
            // Nothing is started, and keepWaiting is false at once, because the loop above found
            // no handler for this path in loadingList.
            handler.isDone = true;
        }
        return handler;
    }

    //--------------------------------------------------------------------------
    //
    //  Private functions
    //
    //--------------------------------------------------------------------------

    private T _Load<T>(LoadHandler<T> handler) where T : class
    {
        // Registered so that IsLoading and keepWaiting see the path while the sources run;
        // ExitLoading removes it.
        body.loadingList.Add(handler);

        // With async false no source yields, so one MoveNext runs the whole source to its end.
        // isDone is true only if that source found the path and called ExitLoading.
        LoadAssetBundle(handler).MoveNext();
        if (handler.isDone) return handler.asset;
        LoadFromStreamingAssets(handler).MoveNext();
        if (handler.isDone) return handler.asset;
        LoadFromResources(handler).MoveNext();
        if (handler.isDone) return handler.asset;

        // All three sources missed. ExitLoading counts the error and, until the third failure,
        // reruns Load on the same handler.
        ExitLoading(handler, "File does not exist");

        return null;
    }

    private IEnumerator _LoadAsync<T>(LoadHandler<T> handler) where T : class
    {
        body.loadingList.Add(handler);

        // Lets StartCoroutine return, so handler.Start has stored the coroutine before any source
        // can reach ExitLoading and stop it.
        yield return null; // Handler get the coroutine.
        // Yielding an IEnumerator runs it as a nested coroutine to its end before the next line. A
        // source that finds the path calls ExitLoading, which passes handler.coroutine to
        // StopCoroutine.
        yield return LoadAssetBundle(handler, true);
        yield return LoadFromStreamingAssets(handler, true);
        yield return LoadFromResources(handler, true);

        // Reached when no source ended the load.
        ExitLoading(handler, "File does not exist");
    }

    /// <summary>
    /// A null or empty error means success. On error, errorCnt is raised and, while it is below 3,
    /// the handler is loaded again synchronously. Worked through: the first and second misses each
    /// trigger a retry, and the third runs the callbacks with a null asset, so a missing path is
    /// tried three times. The handler leaves loadingList first because _Load adds it back.
    /// </summary>
    private void ExitLoading<T>(LoadHandler<T> handler, string error = null) where T : class
    {
        if (handler.coroutine != null)
        {
            StopCoroutine(handler.coroutine);
        }
        loadingList.Remove(handler);
        var hasError = !string.IsNullOrEmpty(error);
        if (hasError)
        {
            handler.errorCnt++;
            if (handler.errorCnt < 3)
            {
                Load(handler);
                return;
            }
        }
        handler.DoCallbacks();
    }

    /// <summary>
    /// Finds the bundle named after the path's directory, taking it from referencedBundles or
    /// opening it from streaming assets, and caches every asset it holds; it ends the load only if
    /// the requested path is among them.
    /// </summary>
    private IEnumerator LoadAssetBundle<T>(LoadHandler<T> handler, bool async = false) where T : class
    {
        // Assets/Resources/spritesheet/normal.png => spritesheet/normal
        var path = handler.path;
        var bundlePathWithoutExt = ToBundlePath(path, false);
        // Paths without a slash, or whose directory is shorter than two characters, have no
        // bundle, so the next source is tried.
        if (string.IsNullOrEmpty(bundlePathWithoutExt))
        {
            yield break;
        }
        // spritesheet/normal.ab
        var bundlePath = bundlePathWithoutExt + AssetBundlePath.assetBundleExt;

        // A bundle keeps the name it was built under, ".ab" included.
        var bundle = referencedBundles.Find(a => a.name == bundlePath);
        // Records whether the bundle came from referencedBundles, so it is added there only once.
        var contains = bundle != null;
        // StreamingAssets/spritesheet/normal.ab
        if (bundle == null)
        {
            var streamingPath = AssetBundlePath.StreamingAssetBundle(bundlePath);
            if (!Processor.Exists(streamingPath))
            {
                // No bundle file, so control falls through to the next source.
                yield break;
            }

            if (async)
            {
                byte[] file = null;
                // In async mode LoadFileAsync reads the file over frames and the bundle is then
                // opened from memory; if no bytes arrive, this source gives up.
                yield return(LoadFileAsync(streamingPath, f => { file = f; }));
                if (file == null) yield break;
                var loadReq = AssetBundle.LoadFromMemoryAsync(file);
                yield return loadReq;
                bundle = loadReq.assetBundle;
            }
            else
            {
                // Returns AssetBundle for sets.
                bundle = AssetBundle.LoadFromFile(Processor.ConvertFullPath(streamingPath));
            }
        }
        if (bundle != null)
        {
            // Gets asset to path(e.g. spritesheet/normal/hoge.png).
            UnityEngine.Object[] assets;
            if (async)
            {
                var loadReq = bundle.LoadAllAssetsAsync();
                yield return loadReq;
                assets = loadReq.allAssets;
            }
            else
            {
                assets = bundle.LoadAllAssets();
            }
            // A bundle with a single asset stores it under the requested path whatever its own
            // name: requesting ui/icon/a against a one-asset bundle ui/icon whose asset is b gives
            // the key ui/icon/a. With more assets, each is stored under the directory plus its own
            // name.
            var ignoreAssetName = assets.Length == 1;
            // Every asset is cached, so later requests for its siblings are answered by the
            // isLoaded check without reopening the bundle.
            foreach (var asset in assets)
            {
                // A PNG is stored as Texture2D, so Load as Sprite and store it.
                var targetAsset = asset;
                // A texture is replaced by the Sprite of the same name when the bundle has one;
                // otherwise the Texture2D itself is cached.
                if (targetAsset is Texture2D)
                {
                    UnityEngine.Object sprite = null;
                    if (async)
                    {
                        var spriteReq = bundle.LoadAssetAsync<Sprite>(asset.name);
                        yield return spriteReq;
                        sprite = spriteReq.asset;
                    }
                    else
                    {
                        sprite = bundle.LoadAsset<Sprite>(asset.name);
                    }
                    if (sprite != null)
                    {
                        targetAsset = sprite;
                    }
                }
                AddAssetBundle(path, bundlePathWithoutExt, targetAsset, ignoreAssetName);
            }
            if (!contains)
            {
                referencedBundles.Add(bundle);
            }
            // Only a bundle that held the requested path ends the load; otherwise the next
            // source is tried.
            if (IsLoaded(path))
            {
                ExitLoading(handler);
            }
        }
    }


    /// <summary>
    /// Key rule: the requested path when ignoreAssetName is set, else bundle directory + "/" +
    /// asset name, with the extension cut for everything but TextAssets. For example, directory
    /// ui/icon with asset hoge.png gives ui/icon/hoge, while text asset data.bytes gives
    /// ui/icon/data.bytes.
    /// </summary>
    private void AddAssetBundle(string path, string bundlePathWithoutExt, UnityEngine.Object targetAsset, bool ignoreAssetName = false)
    {
        var name = targetAsset.name;
        bool isTextAsset = targetAsset is TextAsset;
        string bundlePathWithName;
        if (ignoreAssetName)
        {
            //元から見つけたときと同じパスにする
            bundlePathWithName = path;
        }
        else
        {
            bundlePathWithName = bundlePathWithoutExt + "/" + (isTextAsset ? name : name.RemoveExtension());
        }
        // An existing key is kept as it is; Dictionary.Add would throw on a duplicate.
        if (IsLoaded(bundlePathWithName))
        {
            return;
        }

        if (isTextAsset)
        {
            // TextAssets are kept as bytes, so Get<byte[]> or Get<string> finds them and
            // Get<TextAsset> does not.
            body._loadedBinaries.Add(bundlePathWithName, (targetAsset as TextAsset).bytes);
        }
        else
        {
            body._loadedAssets.Add(bundlePathWithName, targetAsset);
        }
    }

    /// <summary>
    /// Reads the file that AssetBundlePath.StreamingAsset maps the path to. PNG data becomes a
    /// Texture2D or Sprite when T asks for one; otherwise the bytes are cached.
    /// </summary>
    private IEnumerator LoadFromStreamingAssets<T>(LoadHandler<T> handler, bool async = false) where T : class
    {
        var path = handler.path;
        var streamingPath = AssetBundlePath.StreamingAsset(path);
        if (!Processor.Exists(streamingPath))
        {
            // Missing file, so control falls through to Resources.
            yield break;
        }

        byte[] data;
        if (async)
        {
            data = null;
            yield return(LoadFileAsync(streamingPath, f => { data = f; }));
        }
        else
        {
            data = Processor.ReadAllBytes(streamingPath);
        }

        if (data != null)
        {
            // A synchronous Load of the same path may have stored it while this read waited.
            if (IsLoaded(path))
            {
                ExitLoading(handler);
                yield break;
            }
            // PNG bytes are decoded only when T is Texture2D or Sprite; for any other T a PNG is
            // cached as bytes like every other file.
            if (AssetLoaderUtil.PngToTexture.IsPng(data))
            {
                if (typeof(T) == typeof(Texture2D))
                {
                    body._loadedAssets.Add(path, AssetLoaderUtil.PngToTexture.ConvertToTexture2D(data));
                    ExitLoading(handler);
                    yield break;
                }
                else if (typeof(T) == typeof(Sprite))
                {
                    body._loadedAssets.Add(path, AssetLoaderUtil.PngToTexture.ConvertToSprite(data));
                    ExitLoading(handler);
                    yield break;
                }
            }

            // The bytes go into _loadedBinaries whatever T is. Load<Sprite> on a non-PNG file
            // therefore ends the load while Get<Sprite> returns null.
            body._loadedBinaries.Add(path, data);
            ExitLoading(handler);
        }
    }

    private IEnumerator LoadFromResources<T>(LoadHandler<T> handler, bool async = false) where T : class
    {
        // Types outside UnityEngine.Object, such as byte[] or string, cannot come from Resources.
        if (typeof(T) != typeof(UnityEngine.Object) && !typeof(T).IsSubclassOf(typeof(UnityEngine.Object)))
        {
            yield break;
        }

        var path = handler.path;
        UnityEngine.Object asset;
        if (async)
        {
            var resReq = Resources.LoadAsync(path, typeof(T));
            yield return resReq;
            asset = resReq.asset;
        }
        else
        {
            asset = Resources.Load(path, typeof(T));
        }

        // For untyped requests a Texture2D is reloaded as the Sprite at the same path. If there is
        // no such Sprite, asset becomes null and this source finds nothing.
        if (asset is Texture2D && typeof(T) == typeof(UnityEngine.Object))
        {
            if (async)
            {
                ResourceRequest resReq = Resources.LoadAsync<Sprite>(path);
                yield return resReq;
                asset = resReq.asset;
            }
            else
            {
                asset = Resources.Load<Sprite>(path);
            }
        }

        if (asset != null)
        {
            // Another load may have stored the path in the meantime, and Add would throw on the
            // duplicate.
            if (!IsLoaded(path))
            {
                body._loadedAssets.Add(path, asset);
            }
            ExitLoading(handler);
        }
    }

    /// <summary>
    /// Returns the directory part of a path, optionally with the bundle extension appended. a/b/c
    /// gives a/b; c (no slash) and a/c (one-character directory) give an empty string, which
    /// LoadAssetBundle reads as having no bundle.
    /// </summary>
    public static string ToBundlePath(string path, bool includesExt = true)
    {
        var last = path.LastIndexOf("/");
        if (last < 0) return string.Empty;
        var p = path.Substring(0, last);
        if (p.Length < 2) return string.Empty;
        if (includesExt) p += AssetBundlePath.assetBundleExt;
        return p;
    }

    /// <summary>
    /// Unload(false) frees the bundles but keeps the objects already loaded from them, so cached
    /// entries stay usable; the next bundle request reopens the file.
    /// </summary>
    public static void ClearAssetBundleReferences()
    {
        foreach (var bundle in body.referencedBundles)
        {
            bundle.Unload(false);
        }
        body.referencedBundles.Clear();
    }

    /// <summary>
    /// Unity types come from _loadedAssets, either as an exact type match or, for a Component type
    /// stored as a GameObject, as that object's component. byte[] and string come from
    /// _loadedBinaries, with string decoded as UTF-8. A missing path, a mismatch or any other T
    /// gives null.
    /// </summary>
    public static T Get<T>(string path) where T : class
    {
        var type = typeof(T);
        if (type == typeof(UnityEngine.Object) || type.IsSubclassOf(typeof(UnityEngine.Object)))
        {
            if (body._loadedAssets.ContainsKey(path))
            {
                var asset = body._loadedAssets[path];
                if (asset is T)
                {
                    return asset as T;
                }
                // 取り出すのがComponentのサブクラスであれば、AssetをGameObjectとしてComponetを取り出せるか確認。
                if (asset is GameObject && type.IsSubclassOf(typeof(Component)))
                {
                    return (asset as GameObject).GetComponent<T>();
                }
            }
            return null;
        }
        else if (type == typeof(byte[]) || type == typeof(string))
        {
            if (body._loadedBinaries.ContainsKey(path))
            {
                var binary = body._loadedBinaries[path];
                if (type == typeof(byte[]))
                {
                    return binary as T;
                }
                else
                {
                    return Encoding.UTF8.GetString(binary) as T;
                }
            }
            return null;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Linear scan that compares paths only; the handler's T is not checked.
    /// </summary>
    public static bool IsLoading(string path)
    {
        foreach (var load in body.loadingList)
        {
            if (load.path == path)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True if either cache holds the path, whatever type it was stored as.
    /// </summary>
    public static bool IsLoaded(string path)
    {
        var inAssets = body._loadedAssets.ContainsKey(path);
        var inBinaries = body._loadedBinaries.ContainsKey(path);
        return inAssets || inBinaries;
    }
    /// <summary>
    /// Reads before removing, so the value returned is the one that was cached.
    /// </summary>
    public static T Pull<T>(string path) where T : class
    {
        var asset = Get<T>(path);
        Remove(path);
        return asset;
    }

    /// <summary>
    /// A path ending in the bundle extension drops every cached key that starts with the path minus
    /// that extension, such as all ui/icon/ entries. Any other path drops its one key from both
    /// caches.
    /// </summary>
    public static void Remove(string path)
    {
        if (path.EndsWith(AssetBundlePath.assetBundleExt))
        {
            RemoveStartWith(path.Replace(AssetBundlePath.assetBundleExt, string.Empty));
        }
        else
        {
            body._loadedAssets.Remove(path);
            body._loadedBinaries.Remove(path);
        }
    }
    /// <summary>
    /// Clears only the caches; bundles in referencedBundles stay open.
    /// </summary>
    public static void RemoveAll()
    {
        body._loadedAssets.Clear();
        body._loadedBinaries.Clear();
    }

    /// <summary>
    /// Prefix match on both caches; matching keys are collected into removeKeys before they are
    /// removed.
    /// </summary>
    public static void RemoveStartWith(string head)
    {
        body.removeKeys.Clear();
        foreach (var pair in body._loadedAssets)
        {
            if (pair.Key.StartsWith(head))
            {
                body.removeKeys.Add(pair.Key);
            }
        }
        foreach (var key in body.removeKeys)
        {
            body._loadedAssets.Remove(key);
        }
        body.removeKeys.Clear();
        foreach (var pair in body._loadedBinaries)
        {
            if (pair.Key.StartsWith(head))
            {
                body.removeKeys.Add(pair.Key);
            }
        }
        foreach (var key in body.removeKeys)
        {
            body._loadedBinaries.Remove(key);
        }
    }

    /// <summary>
    /// WaitWhile rechecks isLoading each frame and stops waiting once loadingList is empty.
    /// </summary>
    public static CustomYieldInstruction WaitForLoading()
    {
        return new WaitWhile(() => isLoading);
    }

    /// <summary>
    /// Waits a frame, reads the whole file in one blocking ReadAllBytes call, hands the bytes to
    /// callback, then waits another frame.
    /// </summary>
    IEnumerator LoadFileAsync(string path, Action<byte[]> callback)
    {
        yield return null;
        callback(Processor.ReadAllBytes(path, false));
        yield return null;
    }
}
