/*
 * Joins relative paths onto Unity's StreamingAssets folder with a slash; StreamingAsset just
 * forwards to StreamingAssetBundle.
 */
using UnityEngine;

public static class AssetBundlePath {
	public const string assetBundleExt = ".ab";
	
	public static string StreamingAssetBundle (string path)
	{
		return Application.streamingAssetsPath + "/" + path;
	}

	public static string StreamingAsset (string path)
	{
		return StreamingAssetBundle (path);
	}

	public static string IngamePath = "Assets/Textures/ingame/";
}
