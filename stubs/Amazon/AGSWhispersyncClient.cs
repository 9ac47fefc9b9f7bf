// Stand-in for the Amazon Whispersync cloud-save client: the data stays in memory on this machine,
// one map per player data folder (Application.persistentDataPath), as one cloud account per device.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the player's synced game data.
/// </summary>
public static class AGSWhispersyncClient
{
	private static readonly Dictionary<string, AGSGameDataMap> s_gameData = new Dictionary<string, AGSGameDataMap>();

	/// <summary>
	/// The game data map of this player data folder; empty until values are set.
	/// </summary>
	public static AGSGameDataMap GetGameData()
	{
		AGSGameDataMap map;
		string account = Application.persistentDataPath;
		if (!s_gameData.TryGetValue(account, out map))
			s_gameData[account] = map = new AGSGameDataMap();
		return map;
	}
}
