// Stand-in for the Google Mobile Ads SDK: no network and no ads. Ads load at once, a shown ad
// prints a line, and a rewarded video plays for one second of the engine's clock, then rewards
// and closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId)
		{
		}
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition { Top, Bottom }

	public class Reward : EventArgs
	{
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class BannerView
	{
		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
		}

		public void LoadAd(AdRequest request) => Console.WriteLine("[ad] banner shows");

		public void Destroy() => Console.WriteLine("[ad] banner goes");
	}

	public class InterstitialAd
	{
		private bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() => loaded;

		public void Show() => Console.WriteLine("[ad] interstitial shows");

		public void Destroy() => loaded = false;
	}

	public class RewardBasedVideoAd
	{
		private bool loaded;

		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		public event EventHandler<Reward> OnAdRewarded;

		public event EventHandler<EventArgs> OnAdClosed;

		// Loading never fails here.
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad
		{
			add { }
			remove { }
		}

		public void LoadAd(AdRequest request, string adUnitId) => loaded = true;

		public bool IsLoaded() => loaded;

		public void Show()
		{
			loaded = false;
			Console.WriteLine("[ad] rewarded video shows");
			EngineLoop.After(1f, () =>
			{
				OnAdRewarded?.Invoke(this, new Reward());
				OnAdClosed?.Invoke(this, EventArgs.Empty);
			});
		}
	}
}
