/*
 * Wraps AdMob interstitial, rewarded-video and banner ads, seeds PlayerPrefs defaults, plays
 * sounds through the main camera's AudioSource and maps skin indices to colors. Ad state passes
 * through PlayerPrefs: "PREVAD" holds the time of the last interstitial request, which
 * AllowInterstitial compares against, and "REWARD_STATUS" is written by ShowRewarded and the
 * rewarded-video handlers for callers to read back. Outside the editor, InitializeAds must run
 * before PreloadRewardedVideo or ShowRewarded, because only it assigns rewardBasedVideo. In the
 * editor every ad call is skipped, and ShowRewarded grants the reward at once.
 */
using System;
using System.Globalization;
using GoogleMobileAds.Api;
using UnityEngine;

public static class Core
{
	private static string appId = "YOUR_ADMOB_APP_ID";

	private static string interId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

	private static string rewardId = "YOUR_ADMOB_REWARDED_UNIT_ID";

	private static string bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";

	private static InterstitialAd interstitial;

	private static RewardBasedVideoAd rewardBasedVideo;

	private static BannerView bannerView;

	/// <summary>
	/// Time of the last progressive play and how many plays the current quick run has had; together
	/// they set the rising pitch.
	/// </summary>
	private static float lastProgressive = 0f;

	private static int indexProgressive = 0;

	private static float progressiveStep = 0.01f;

	private static float initialPitch = 0.6f;

	private static float maxPitch = 1.9f;

	/// <summary>
	/// Handlers are attached here once, and the rewarded-video singleton is kept for the preload
	/// and show calls.
	/// </summary>
	public static void InitializeAds()
	{
		if (!Application.isEditor)
		{
			MobileAds.Initialize(appId);
			rewardBasedVideo = RewardBasedVideoAd.Instance;
			rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
		}
	}

	public static AdRequest CreateAdRequest()
	{
		return new AdRequest.Builder().Build();
	}

	/// <summary>
	/// Any earlier interstitial is destroyed and a new one is requested; HandleOnAdLoadedInter
	/// shows it once it loads.
	/// </summary>
	public static void ShowAdInterstitial()
	{
		if (Application.isEditor)
		{
			return;
		}
		if (interstitial != null)
		{
			interstitial.Destroy();
		}
		interstitial = new InterstitialAd(interId);
		interstitial.OnAdLoaded += HandleOnAdLoadedInter;
		interstitial.LoadAd(CreateAdRequest());
		// The cooldown is stamped when the ad is requested, not when it is shown, so a failed load
		// still counts.
		PlayerPrefs.SetString("PREVAD", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
	}

	public static void FakeViewInterstitial()
	{
		PlayerPrefs.SetString("PREVAD", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
	}

	private static void HandleOnAdLoadedInter(object sender, EventArgs args)
	{
		if (interstitial.IsLoaded())
		{
			interstitial.Show();
		}
	}

	/// <summary>
	/// Default gap is 1 minute unless a positive override is passed. With "PREVAD" 30 s old this
	/// returns false, and after 60 s true. A stored value that cannot be parsed throws, and is
	/// treated as allowed.
	/// </summary>
	public static bool AllowInterstitial(float forceMinutesDif = 0f)
	{
		try
		{
			float minMinutes = (forceMinutesDif > 0f) ? forceMinutesDif : 1f;
			if ((DateTime.UtcNow - Convert.ToDateTime(PlayerPrefs.GetString("PREVAD"), CultureInfo.InvariantCulture)).TotalMinutes >= minMinutes)
			{
				return true;
			}
			return false;
		}
		catch (Exception)
		{
			return true;
		}
	}

	public static void PreloadRewardedVideo()
	{
		if (!Application.isEditor)
		{
			rewardBasedVideo.LoadAd(CreateAdRequest(), rewardId);
		}
	}

	/// <summary>
	/// "REWARD_STATUS" is 1 when rewarded and 0 when not; with no loaded video it is set to 0 at
	/// once.
	/// </summary>
	public static void ShowRewarded()
	{
		if (Application.isEditor)
		{
			PlayerPrefs.SetInt("REWARD_STATUS", 1);
		}
		else if (!rewardBasedVideo.IsLoaded())
		{
			PlayerPrefs.SetInt("REWARD_STATUS", 0);
		}
		else
		{
			rewardBasedVideo.Show();
		}
	}

	private static void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		PlayerPrefs.SetInt("REWARD_STATUS", 1);
	}

	private static void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		// A status of -1 is turned into 0 on close so it doesn't stay pending; a 1 written by the
		// rewarded handler is kept. The next video is then preloaded.
		if (PlayerPrefs.GetInt("REWARD_STATUS") == -1)
		{
			PlayerPrefs.SetInt("REWARD_STATUS", 0);
		}
		PreloadRewardedVideo();
	}

	private static void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		PlayerPrefs.SetInt("REWARD_STATUS", 0);
	}

	public static void ShowAdBanner()
	{
		if (!Application.isEditor)
		{
			// The current banner is removed first so only one is shown.
			HideBanner();
			bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Bottom);
			bannerView.LoadAd(CreateAdRequest());
		}
	}

	public static void HideBanner()
	{
		if (!Application.isEditor && bannerView != null)
		{
			bannerView.Destroy();
		}
	}

	/// <summary>
	/// Only missing keys are written, so saved settings survive. "PREVAD" is seeded 5 minutes in
	/// the past, so the first default AllowInterstitial check passes.
	/// </summary>
	public static void InitPlayerPrefs()
	{
		if (!PlayerPrefs.HasKey("INSTALLDATE"))
		{
			PlayerPrefs.SetString("INSTALLDATE", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
		}
		if (!PlayerPrefs.HasKey("PREVAD"))
		{
			PlayerPrefs.SetString("PREVAD", DateTime.UtcNow.AddMinutes(-5.0).ToString(CultureInfo.InvariantCulture));
		}
		if (!PlayerPrefs.HasKey("REWARD_STATUS"))
		{
			PlayerPrefs.SetInt("REWARD_STATUS", 0);
		}
		if (!PlayerPrefs.HasKey("REWARD_TYPE"))
		{
			PlayerPrefs.SetInt("REWARD_TYPE", 1);
		}
		if (!PlayerPrefs.HasKey("SKIN"))
		{
			PlayerPrefs.SetInt("SKIN", 0);
		}
		if (!PlayerPrefs.HasKey("SKIN0"))
		{
			PlayerPrefs.SetInt("SKIN0", 1);
		}
		if (!PlayerPrefs.HasKey("SOUND"))
		{
			PlayerPrefs.SetInt("SOUND", 1);
		}
	}

	public static void PlaySound(AudioClip clip)
	{
		if (PlayerPrefs.GetInt("SOUND") == 1)
		{
			Camera.main.GetComponent<AudioSource>().PlayOneShot(clip);
		}
	}

	/// <summary>
	/// Calls less than 0.5 s apart raise the pitch as min(1.9, 0.6 + 0.01 × index). For example,
	/// the fourth quick call gives 0.63, and the cap is reached at index 130. The pitch is set even
	/// when sound is off, and it stays on the shared AudioSource, so PlaySound uses it too.
	/// </summary>
	public static void PlaySoundProgressive(AudioClip clip)
	{
		if (Time.time - lastProgressive > 0.5f)
		{
			indexProgressive = 0;
		}
		lastProgressive = Time.time;
		Camera.main.GetComponent<AudioSource>().pitch = Math.Min(maxPitch, initialPitch + progressiveStep * indexProgressive);
		if (PlayerPrefs.GetInt("SOUND") == 1)
		{
			Camera.main.GetComponent<AudioSource>().PlayOneShot(clip);
		}
		indexProgressive++;
	}

	/// <summary>
	/// Indices 0–14 have fixed colors, and any other index falls back to skin 0's color.
	/// </summary>
	public static Color GetSkinColor(int skinIndex)
	{
		return skinIndex switch
		{
			0 => new Color(0.2028302f, 0.5354475f, 1f), 
			1 => new Color(1f, 0.2121383f, 0.2039216f), 
			2 => new Color(0f, 0.6886792f, 0.04695979f), 
			3 => new Color(1f, 0.8855017f, 0f), 
			4 => new Color(0.6193925f, 0.2877358f, 1f), 
			5 => new Color(1f, 0.5990566f, 0.8176889f), 
			6 => new Color(0.4198113f, 0.6981238f, 1f), 
			7 => Color.white, 
			8 => new Color(1f, 0.8192954f, 0.6745283f), 
			9 => new Color(0.7927723f, 1f, 0.2f), 
			10 => new Color(0.9811321f, 0.5f, 0.15f), 
			11 => Color.white, 
			12 => new Color(1f, 0.2121383f, 0.2039216f), 
			13 => new Color(0.9811321f, 0.5f, 0.15f), 
			14 => new Color(1f, 0.2121383f, 0.2039216f), 
			_ => new Color(0.2028302f, 0.5354475f, 1f), 
		};
	}
}
