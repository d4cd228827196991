using UnityEngine;

/// <summary>
/// Remembers the monster of a grow that was started, until its answer has been taken, so that a
/// grow cut off (the app closed) reloads the inventory on the next visit.
/// </summary>
public static class MonsterSaver
{
	const string Key = "MonsterSaver";

	public static void Save(long playerMonsterNum)
	{
		PlayerPrefs.SetString(Key, playerMonsterNum.ToString());
		PlayerPrefs.Save();
	}

	public static long Get()
	{
		long num;
		return long.TryParse(PlayerPrefs.GetString(Key, "0"), out num) ? num : 0;
	}

	public static void Clear()
	{
		PlayerPrefs.DeleteKey(Key);
		PlayerPrefs.Save();
	}
}
