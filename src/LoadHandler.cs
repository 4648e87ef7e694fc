/*
 * Represents one load request by path and can be yielded in a coroutine: keepWaiting stays true
 * while AssetLoader has any handler for that path in progress. It keeps no asset of its own;
 * isLoaded, asset, Pull and Remove all ask AssetLoader's caches by path. Callbacks added while the
 * path is not cached are queued and run when ExitLoading calls DoCallbacks; callbacks added later
 * run at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 読み込み規制確認用クラス
/// 読み込み対象のパスと読み込まれたオブジェクト保有
/// </summary>
/// <typeparam name="T">読み込みたいオブジェクトの型</typeparam>
public class LoadHandler<T> : CustomYieldInstruction, ILoadHandler where T : class
{
    /// <summary>
    /// Fixed at construction; every lookup goes through it.
    /// </summary>
    public string path { get; private set; }
    /// <summary>
    /// Set by AssetLoader or DoCallbacks when the request ends, whether the path was found or not.
    /// </summary>
    public bool isDone { get; set; }
    /// <summary>
    /// Failed attempts, counted by AssetLoader.ExitLoading to cap retries.
    /// </summary>
    public int errorCnt;
    /// <summary>
    /// Set through Start and cleared by DoCallbacks; ExitLoading stops it when it is non-null.
    /// </summary>
    public Coroutine coroutine;

    private List<Delegate> callbacks;
    /// <summary>
    /// A single flag for the whole list: each queued AddCallback overwrites it.
    /// </summary>
    private bool doesPull;

    public bool hasCallback { get { return callbacks != null && callbacks.Count > 0; } }

    public LoadHandler(string path)
    {
        this.path = path;
    }

    public void Start(Coroutine coroutine)
    {
        this.coroutine = coroutine;
    }

    /// <summary>
    /// ロードが完了しているか
    /// </summary>
    public bool isLoaded { get { return AssetLoader.IsLoaded(path); } }
    /// <summary>
    /// ロード中か
    /// </summary>
    public bool isLoading { get { return AssetLoader.IsLoading(path); } }

    /// <summary>
    /// Compares by path, so waiting ends when no handler for the path is in progress, including
    /// handlers other than this one.
    /// </summary>
    public override bool keepWaiting { get { return isLoading; } }

    /// <summary>
    /// Read from the cache on every access; null until the path is stored, or when it is stored as
    /// another type.
    /// </summary>
    public T asset { get { return AssetLoader.Get<T>(path); } }
    
    /// <summary>
    /// ロードが終了した場合、ロードされたオブジェクトを返して参照を削除する
    /// </summary>
    public T Pull() { return AssetLoader.Pull<T>(path); }
    public void Remove() { AssetLoader.Remove(path); }


    //--------------------------------------------------------------------------
    //
    //  Functions
    //
    //--------------------------------------------------------------------------

    public LoadHandler<T> Receive(Action<T> callback, bool doesPull = false)
    {
        return AddCallback(callback, doesPull);
    }

    public LoadHandler<T> Action(Action callback, bool doesPull = false)
    {
        return AddCallback(callback, doesPull);
    }

    /// <summary>
    /// The list is created on first use. If the path is already cached, the callback runs now and
    /// is not kept, and doesPull is not applied. Returns this so calls can be chained.
    /// </summary>
    LoadHandler<T> AddCallback(Delegate callback, bool doesPull)
    {
        if (callbacks == null)
        {
            callbacks = new List<Delegate>(4);
        }
        if (!isLoaded)
        {
            callbacks.Add(callback);
            this.doesPull = doesPull;
        }
        else
        {
            DoCallback(callback, asset);
        }
        return this;
    }

    /// <summary>
    /// Marks the request finished even when there are no callbacks, and reads the asset once for
    /// all of them. It then clears the list so a second call runs nothing, and drops the cache
    /// entry afterwards if doesPull was set.
    /// </summary>
    public void DoCallbacks()
    {
        coroutine = null;
        isDone = true;
        if (callbacks == null) return;

        var asset = this.asset;
        foreach (var callback in callbacks)
        {
            DoCallback(callback, asset);
        }
        callbacks.Clear();

        if (doesPull)
        {
            Remove();
        }
    }

    /// <summary>
    /// Action&lt;T&gt; receives the asset and Action receives nothing; AddCallback can queue only
    /// these two kinds.
    /// </summary>
    void DoCallback(Delegate callback, T callbackAsset)
    {
        if (callback is Action<T>)
        {
            (callback as Action<T>).Invoke(callbackAsset);
        }
        else if (callback is Action)
        {
            (callback as Action).Invoke();
        }
    }
}
