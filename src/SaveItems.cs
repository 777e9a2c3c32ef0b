using UnityEngine;

/// <summary>
/// Saves the levels' state in PlayerPrefs.
/// </summary>
public static class SaveItems
{
	public static void SetChallenge(int level, int value)
	{
		PlayerPrefs.SetInt("Challenge" + level, value);
	}
}
