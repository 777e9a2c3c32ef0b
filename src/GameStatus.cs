/// <summary>
/// State the level leaves for the menu scene to read.
/// </summary>
public static class GameStatus
{
	public static bool fromBack;
}
