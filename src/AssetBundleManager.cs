using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Util;

/// <summary>
/// The asset bundles the game downloads (the list ResourceDownloadPanel walks) and the atlases
/// they hold.
/// </summary>
public static class AssetBundleManager
{
	/// <summary>The resource server's folder of bundles (a setting: the resource host).</summary>
	public static string BaseUrl = "http://" + Zenrilin.Support.Constant.ApiHost + "/dlc";

	public static readonly Dictionary<string, ZeusAssetBundle> zeusAssetBundles = new Dictionary<string, ZeusAssetBundle>
	{
		{ "StageThemeBg", new ZeusAssetBundle { name = "StageThemeBg", loadingMessage = "DOWNLOAD_STAGE_THEME_BG" } },
	};

	/// <summary>The atlas of that name from the bundle; null while the bundle is not loaded.</summary>
	public static UIAtlas getAssetBundleAtlas(string bundleName, string atlasName)
	{
		AssetBundle bundle = AssetBundleUtil.GetAssetBundle(bundleName, Application.platform);
		GameObject prefab = bundle == null ? null : bundle.Load(atlasName, typeof(GameObject)) as GameObject;
		return prefab == null ? null : prefab.GetComponent<UIAtlas>();
	}
}
