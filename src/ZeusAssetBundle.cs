using System.IO;
using UnityEngine;

/// <summary>
/// One asset bundle of the resource server: where it is downloaded from and kept, and whether it
/// is there.
/// </summary>
public class ZeusAssetBundle
{
	public string name;
	public string loadingMessage;				// localization key shown while it downloads

	/// <summary>The bundle's folder under the data folder, e.g. "dlc/StageThemeBg".</summary>
	public string BasePath { get { return "dlc/" + name; } }

	public string Path { get { return System.IO.Path.Combine(Application.persistentDataPath, BasePath, name + ".unity3d"); } }

	/// <summary>The bundle's files, as a pattern for Directory.GetFiles.</summary>
	public string PathPattern { get { return System.IO.Path.Combine(Application.persistentDataPath, BasePath, name + "*"); } }

	public string Url { get { return AssetBundleManager.BaseUrl + "/" + name; } }

	public bool IsBundleCached { get { return File.Exists(Path); } }
}
