/*
 * Static logging front end. Each category method (loading, event, save, movie, onesystem, network)
 * funnels into Write with a tag and a LogType. Write prefixes the tag and local time and passes
 * the message to Unity's logger as a format string, without a stack trace. The public entry points
 * carry Conditional("DEBUG"), so calls to them compile only where the calling file defines DEBUG;
 * the define here covers only calls made inside this file. IsEnabled always returns true and the
 * profiling and timing methods are empty.
 */
#define DEBUG
using System;
using UnityEngine;

/// <summary>
/// 出力を色々やる
/// </summary>
public static class Log
{
    /// <summary>
    /// Unused. IsEnabled ignores its key.
    /// </summary>
    public const string prefsPrefix = "SpiderSolitaire_log_";

    /// <summary>
    /// Returns true for every key, so Write never returns early.
    /// </summary>
    public static bool IsEnabled(string key)
    {
        return true;
    }

    /// <summary>
    /// Empty body: flags set here are not stored, and IsEnabled is unaffected.
    /// </summary>
    public static void SetEnabled(string key, bool flag)
    {
    }

    /// <summary>
    /// 読み込み関連のログ出力
    /// </summary>
    /// <param name="str">書きたい文</param>
    /// <param name="args">置き換え対象</param>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void Loading(object str, params object[] args)
    {
        // Overload resolution picks the private (LogType, object, object[]) version, since LogType
        // matches its first parameter exactly, so this call forwards instead of calling itself.
        Loading(LogType.Log, str, args);
    }

    /// <summary>
    /// 読み込み関連のワーニング出力
    /// </summary>
    /// <param name="str">書きたい文</param>
    /// <param name="args">置き換え対象</param>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void LoadingWarning(object str, params object[] args)
    {
        // Same forwarding, with LogType.Warning.
        Loading(LogType.Warning, str, args);
    }

    /// <summary>
    /// 読み込み関連のエラー出力
    /// </summary>
    /// <param name="str">書きたい文</param>
    /// <param name="args">置き換え対象</param>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void LoadingError(object str, params object[] args)
    {
        // Same forwarding, with LogType.Error.
        Loading(LogType.Error, str, args);
    }

    /// <summary>
    /// Each category's private overload only fixes the tag that is passed to Write.
    /// </summary>
    private static void Loading(LogType type, object str, object[] args)
    {
        Write("loading", type, str, args);
    }

    /// <summary>
    /// イベント関連のログ出力
    /// </summary>
    /// <param name="str">書きたい文</param>
    /// <param name="args">置き換え対象</param>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void Event(object str, params object[] args)
    {
        // Event methods mirror the loading ones, under the event tag.
        Event(LogType.Log, str, args);
    }

    /// <summary>
    /// イベント関連のワーニング出力
    /// </summary>
    /// <param name="str">書きたい文</param>
    /// <param name="args">置き換え対象</param>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void EventWarning(object str, params object[] args)
    {
        Event(LogType.Warning, str, args);
    }

    /// <summary>
    /// イベント関連のエラー出力
    /// </summary>
    /// <param name="str">書きたい文</param>
    /// <param name="args">置き換え対象</param>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void EventError(object str, params object[] args)
    {
        Event(LogType.Error, str, args);
    }

    private static void Event(LogType type, object str, object[] args)
    {
        Write("event", type, str, args);
    }

    /// <summary>
    /// Save, Movie and OneSystem each have only a plain log variant, forwarding with LogType.Log
    /// under their own tag.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void Save(object str, params object[] args)
    {
        Save(LogType.Log, str, args);
    }

    private static void Save(LogType type, object str, object[] args)
    {
        Write("save", type, str, args);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    public static void Movie(object str, params object[] args)
    {
        Movie(LogType.Log, str, args);
    }

    private static void Movie(LogType type, object str, object[] args)
    {
        Write("movie", type, str, args);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    public static void OneSystem(object str, params object[] args)
    {
        OneSystem(LogType.Log, str, args);
    }

    private static void OneSystem(LogType type, object str, object[] args)
    {
        Write("onesystem", type, str, args);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    public static void Network(object str, params object[] args)
    {
        Network(LogType.Log, str, args);
    }

    /// <summary>
    /// Error variant that shares the network tag with Network.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void NetworkError(object str, params object[] args)
    {
        Network(LogType.Error, str, args);
    }

    private static void Network(LogType type, object str, object[] args)
    {
        Write("network", type, str, args);
    }

    /// <summary>
    /// ログを書き出す。
    /// </summary>
    /// <param name="tag">タグ</param>
    /// <param name="type">ログタイプ</param>
    /// <param name="str">書くやつ</param>
    /// <param name="args">なんかのやつ</param>
    public static void Write(string tag, LogType type, object str, object[] args)
    {
        if (!IsEnabled(tag))
        {
            return;
        }
        // Appends the local time as HH:mm:ss in parentheses; the quoted colons are literal, so a
        // culture's own time separator does not replace them.
        tag += DateTime.Now.ToString(" (HH':'mm':'ss)");
        // ToString on a null str throws a NullReferenceException.
        string message = str.ToString();
        if (args != null && args.Length > 0)
        {
            // With args, {0} is prefixed so the first argument leads the line; for example,
            // Loading("loaded {1}", "a.png", 3) prints [loading (time)]a.png: loaded 3.
            message = "{0}: " + message;
        }
        else
        {
            // Without args the message is still read as a format, so its braces are escaped.
            message = message.Replace("{", "{{").Replace("}", "}}");
        }
        // Stack traces are switched off for this one message; afterwards the type is set to
        // ScriptOnly rather than back to its earlier setting.
        Application.SetStackTraceLogType(type, StackTraceLogType.None);
        Debug.unityLogger.LogFormat(type, "[" + tag + "]" + message, args);
        Application.SetStackTraceLogType(type, StackTraceLogType.ScriptOnly);
    }

    /// <summary>
    /// プロファイリング開始
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void StartProfiling(string name)
    {
    }

    /// <summary>
    /// プロファイリング終了
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void EndProfiling()
    {
    }

    /// <summary>
    /// 処理時間計測開始
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void StartMeasureTime(string name)
    {
    }

    /// <summary>
    /// 処理時間計測終了
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void EndMeasureTime()
    {
    }
}
