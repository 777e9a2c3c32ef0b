using UnityEngine;

/// <summary>
/// The player's choices as stored in PlayerPrefs.
/// </summary>
public static class PlayerPrefsData
{
	/// <summary>
	/// The index of the selected truck, 0 when none is stored.
	/// </summary>
	public static int GetBalloon()
	{
		return PlayerPrefs.GetInt("Balloon", 0);
	}
}
