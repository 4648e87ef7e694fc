/*
 * Thin file-access layer over System.IO. Exists, reads and writes map directly onto File calls,
 * and writes first create the parent directory. Go, Back and ConvertFullPath return their input
 * unchanged, InitIfNeeded does nothing, and no method reads its convertContent flag.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// フレームワークを使用するに置いて、GO処理をして全体にかかる処理コストを抑える
/// </summary>
public class Processor
{

    public static void InitIfNeeded()
    {
    }

    /// <summary>
    /// Returns binData unchanged; Back does the same.
    /// </summary>
    public static byte[] Go(byte[] binData, string name)
    {
        return binData;
    }

    public static byte[] Back(byte[] binData, string name)
    {
        return binData;
    }

    /// <summary>
    /// File.Exists is false for directories, so only files count.
    /// </summary>
    public static bool Exists(string path)
    {
        return File.Exists(path);
    }

    public static void WriteAllBytes(string path, byte[] content, bool convertContent = true)
    {
        // Creating the parent directory first keeps File.WriteAllBytes from failing on a missing
        // folder.
        AssetLoaderUtil.CreateDirectoryIfNot(path);
        File.WriteAllBytes(path, content);
    }

    public static void WriteAllText(string path, string content, bool convertContent = true)
    {
        AssetLoaderUtil.CreateDirectoryIfNot(path);
        File.WriteAllText(path, content);
    }

    public static byte[] ReadAllBytes(string path, bool convertContent = true)
    {
        // Reads the whole file in one call; errors such as a missing file surface as
        // File.ReadAllBytes throws them.
        return File.ReadAllBytes(path);
    }

    public static string ReadAllText(string path, bool convertContent = true)
    {
        return File.ReadAllText(path);
    }

    /// <summary>
    /// Returns the path unchanged, so AssetBundle.LoadFromFile in AssetLoader receives the same
    /// string.
    /// </summary>
    public static string ConvertFullPath(string path)
    {
        return path;
    }
}
