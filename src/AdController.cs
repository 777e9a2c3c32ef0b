/// <summary>
/// Interstitial state kept across scenes.
/// </summary>
public static class AdController
{
	/// <summary>
	/// Finishes since the last interstitial.
	/// </summary>
	public static int NoTimes;

	/// <summary>
	/// True when AdMob's interstitial is shown, not Facebook's.
	/// </summary>
	public static bool AdmobFirstInsterstitial = true;
}
