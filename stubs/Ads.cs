// Stand-ins for the Google Mobile Ads plug-in (GoogleMobileAds.Api) and Facebook Audience Network
// (AudienceNetwork). No ad network is reached and nothing is displayed: a load with an ad unit id
// succeeds at once, one with an empty id fails; showing an ad writes it to the console.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;

		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd()
		{
			loaded = !string.IsNullOrEmpty(adUnitId);
			if (!loaded)
				OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = GetType().Name + " has no ad unit id" });
		}

		public bool IsLoaded() => loaded;

		public void Show()
		{
			if (!loaded)
				return;
			loaded = false;
			Debug.Log("Ad shown: " + GetType().FullName + " " + adUnitId);
			Shown();
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void Shown()
		{
		}
	}

	// Watched to its end: the reward is granted before the ad closes.
	public class RewardedAd : InterstitialAd
	{
		public event EventHandler OnUserEarnedReward;

		public RewardedAd(string adUnitId) : base(adUnitId)
		{
		}

		protected override void Shown() => OnUserEarnedReward?.Invoke(this, EventArgs.Empty);
	}
}

namespace AudienceNetwork
{
	// The same stand-in under Facebook's name.
	public class InterstitialAd : GoogleMobileAds.Api.InterstitialAd
	{
		public InterstitialAd(string placementId) : base(placementId)
		{
		}
	}
}
