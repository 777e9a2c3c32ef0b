using System;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Per-scene singleton that loads the rewarded video and the AdMob and Facebook interstitials, and
/// loads each again once it has been shown.
/// </summary>
public class AdsManager : MonoBehaviour
{
	public enum rewardType { skip }

	public static AdsManager Instance;

	public string rewardedVideoId;
	public string interstitialId;
	public string interstitialFacebookId;

	private RewardedAd rewardedVideo;
	private InterstitialAd interstitial;
	private AudienceNetwork.InterstitialAd interstitialFacebook;
	private rewardType currentReward;

	void Awake()
	{
		Instance = this;

		rewardedVideo = new RewardedAd(rewardedVideoId);
		rewardedVideo.OnUserEarnedReward += HandleReward;
		interstitial = new InterstitialAd(interstitialId);
		interstitialFacebook = new AudienceNetwork.InterstitialAd(interstitialFacebookId);

		foreach (var ad in new[] { rewardedVideo, interstitial, interstitialFacebook })
		{
			ad.OnAdFailedToLoad += HandleAdFailedToLoad;
			ad.OnAdClosed += (sender, args) => ad.LoadAd();
			ad.LoadAd();
		}
	}

	public void ShowRewardBasedVideo(rewardType type, bool flag)
	{
		if (!rewardedVideo.IsLoaded())
			return;

		currentReward = type;
		rewardedVideo.Show();
	}

	public void ShowInterstitial()
	{
		if (interstitial.IsLoaded())
			interstitial.Show();
	}

	public void ShowInterstitialFacebook()
	{
		if (interstitialFacebook.IsLoaded())
			interstitialFacebook.Show();
	}

	void HandleReward(object sender, EventArgs args)
	{
		// A skip reward lets the level go on after its last attempt.
		if (currentReward == rewardType.skip)
			LevelController.Instance.Continue();
	}

	void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log("Ad failed to load: " + args.Message);
	}
}
