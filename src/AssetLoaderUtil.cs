/*
 * Helpers for the loading code: checking whether bytes start with a fixed image signature and
 * decoding them into a Texture2D or Sprite, creating or emptying directories, and cutting an
 * extension off a string.
 */
using System.IO;
using UnityEngine;

public static class AssetLoaderUtil
{
    public static class PngToTexture
    {
        public static bool IsPng(byte[] data)
        {
            // Data shorter than 45 bytes counts as not PNG; otherwise the first eight bytes must
            // equal a fixed signature.
            if (data.Length < 45) return false;
            if (data[0] != 0x89) return false;
            if (data[1] != 0x50) return false;
            if (data[2] != 0x4E) return false;
            if (data[3] != 0x47) return false;
            if (data[4] != 0x0D) return false;
            if (data[5] != 0x0A) return false;
            if (data[6] != 0x1A) return false;
            if (data[7] != 0x0A) return false;
            return true;
        }

        public static Texture2D ConvertToTexture2D(byte[] data)
        {
            // Reads two big-endian 32-bit values from byte 16 on as width and height; for example,
            // bytes 00 00 01 00 give 256.
            int chunkIndex = 0x10;
            uint width = 0;
            uint height = 0;

            for (int i = 0; i < 4; ++i)
            {
                width = width * 256 + data[chunkIndex++];
            }
            for (int i = 0; i < 4; ++i)
            {
                height = height * 256 + data[chunkIndex++];
            }

            var texture = new Texture2D((int)width, (int)height);
            // LoadImage then decodes the full byte array into the texture.
            texture.LoadImage(data);

            return texture;
        }

        public static Sprite ConvertToSprite(byte[] data)
        {
            var texture2D = ConvertToTexture2D(data);
            var rect = new Rect(0, 0, texture2D.width, texture2D.height);
            // The sprite covers the whole texture, with its pivot at the centre, one pixel per
            // unit, extrude 1 and a tight mesh.
            return Sprite.Create(texture2D, rect, new Vector2(0.5f, 0.5f), 1f, 1, SpriteMeshType.Tight);
        }
    }

    public static void CreateDirectoryIfNot(string path)
    {
        // Takes the directory part of a file path, so callers pass the file they are about to
        // write.
        path = Path.GetDirectoryName(path);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    /// <summary>
    /// Deletes files, only those whose Extension (dot included, such as .meta) matches when
    /// extension is given, then recurses. Subdirectories left empty are removed; the root never is.
    /// </summary>
    public static void RemoveAllInDirectory(string dir, string extension = null, bool isRoot = true)
    {
        DirectoryInfo di = new DirectoryInfo(dir);
        if (di.Exists)
        {
            foreach (var file in di.GetFiles())
            {
                if (extension != null && file.Extension != extension)
                {
                    continue;
                }
                file.Delete();
            }
            foreach (var d in di.GetDirectories())
            {
                RemoveAllInDirectory(d.FullName, extension, false);
            }
            if (!isRoot && di.GetFiles().Length == 0 && di.GetDirectories().Length == 0)
            {
                di.Delete();
            }
        }
    }

    public static string RemoveExtension(this string str)
    {
        // Cuts at the last dot: a.b.c gives a.b, and a string without a dot is returned as it is.
        var last = str.LastIndexOf('.');
        if (last < 0) return str;
        return str.Substring(0, last);
    }
}
