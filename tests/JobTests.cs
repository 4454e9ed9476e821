/*
 * Drives the game through each job from the outside, as a player would. Every test launches the
 * scene and then feeds it clicks, mouse presses and runs of the engine clock. It then checks saved
 * prefs, shown panels, labels, the printed sound and ad lines, and ball or platform positions.
 * Launch resets the engine loop and rebuilds the scene, so a second Launch in the same test acts
 * as a restart that keeps the prefs. Prefs set before Launch act as saved state from an earlier
 * session.
 */
using System;
using System.Globalization;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test for each job in the jobs list, in its order.
public class JobTests : GameTest
{
	[Fact]
	public void LaunchSetsDefaultsStartsAdsBuildsTheTowerAndBounces()
	{
		Launch();
		Assert.True(PlayerPrefs.HasKey("INSTALLDATE"));
		// A fresh install saves, in the order read here, sound on, skin 0 owned, skin 0 selected
		// and level 1.
		Assert.Equal(new[] { 1, 1, 0, 1 }, new[] { "SOUND", "SKIN0", "SKIN", "LVL" }.Select(PlayerPrefs.GetInt));
		Assert.Contains("[ad] banner shows", output.ToString());
		Assert.True(RewardBasedVideoAd.Instance.IsLoaded());
		parentBlockController[] platforms = Platforms;
		// Level 1 holds 25 platforms. The top one sits at 17, and the next is 0.7 below it and
		// turned 1.5 degrees further.
		Assert.Equal(25, platforms.Length);
		Assert.Equal(17f, platforms[0].transform.position.y, 3);
		Assert.Equal(0.7f, platforms[0].transform.position.y - platforms[1].transform.position.y, 3);
		Assert.Equal(1.5, Angle(platforms[1]) - Angle(platforms[0]), 2);
		// All units that are not black share one material object, so a single colour covers the
		// whole tower.
		Assert.Single(platforms.SelectMany(p => p.GetComponentsInChildren<blockController>()).Where(b => !b.isBlack).Select(b => b.GetComponent<Renderer>().material).Distinct());
		Assert.NotNull(scene.Find("background").GetComponent<RawImage>().texture);
		Assert.True(Shown("panelMenu"));
		Assert.Equal("Level 1", Label("currentLevelLbl"));
		// With no input the ball bounces on the top platform. Its lowest point stays above the
		// platform at 17, and after that low it climbs more than 3 units.
		var heights = Track(() => BallY, 4f);
		float lowest = heights.Min();
		Assert.InRange(lowest, 17.25f, 18f);
		Assert.True(heights.Skip(heights.IndexOf(lowest)).Max() > lowest + 3f);
	}

	[Fact]
	public void TapStartsPlayAndTheTutorialPausesOnlyOnce()
	{
		Launch();
		Click("panelMenu");
		Assert.Equal(GameStatus.Playing, Status);
		Assert.True(Shown("panelGame"));
		Assert.False(Shown("panelMenu"));
		Assert.Equal(("1", "2", "0"), (Label("currentLevel"), Label("nextLevel"), Label("pointsLbl")));
		EngineLoop.Run(2f);
		Click("tutorial");
		Assert.True(Shown("panelTutorial"));
		// While the tutorial panel is up, the ball stays at the same height for a whole second, so
		// play is paused.
		float y = BallY;
		EngineLoop.Run(1f);
		Assert.Equal(y, BallY);
		Click("panelTutorial");
		Assert.False(Shown("panelTutorial"));
		Assert.Equal(1f, Time.timeScale);
		Click("tutorial");
		Assert.False(Shown("panelTutorial"));
	}

	[Fact]
	public void HoldingBreaksPlatformsForPointsAndReleaseBounces()
	{
		Launch();
		Click("panelMenu");
		Press(true);
		EngineLoop.Run(1.5f);
		int points = scene.player.currentPoints;
		Assert.True(points >= 2);
		// Each broken platform gives one point, so the number of live platforms is 25 minus the
		// points.
		Assert.Equal(25 - points, Platforms.Count(p => !p.destroyed));
		// The first two breaks print pitches 0.60 and 0.61, so the pitch climbs as breaks follow
		// one another.
		Assert.Contains("[sound] break (pitch 0.60)", output.ToString());
		Assert.Contains("[sound] break (pitch 0.61)", output.ToString());
		Assert.True(Fill("levelProgress") > 0f);
		Press(false);
		float released = BallY;
		EngineLoop.Run(2f);
		Assert.True(BallY > released + 1f);
		var splashes = Platforms.SelectMany(p => p.GetComponentsInChildren<SpriteRenderer>()).ToList();
		Assert.NotEmpty(splashes);
		Assert.All(splashes, s => Assert.Equal(Core.GetSkinColor(0), s.color));
		Assert.All(Platforms.Where(p => p.destroyed), p => Assert.Empty(p.GetComponentsInChildren<blockController>()));
		// At 100 frames a second every other frame has no physics step; a press and a release in a row are both seen.
		EngineLoop.FrameTime = 0.01f;
		Press(true);
		Assert.True(scene.player.isMoving);
		Press(false);
		Assert.False(scene.player.isMoving);
	}

	[Fact]
	public void BlackUnitKillsAndRetryRebuildsTheLevelAfterSevenSeconds()
	{
		Launch();
		DieOnBlack();
		Assert.Equal(GameStatus.Retry, Status);
		Assert.False(scene.player.isAlive);
		Assert.True(Shown("panelRetry"));
		EngineLoop.Run(5f);
		Assert.True(Shown("panelRetry"));
		// Five seconds later the retry countdown has filled to between 0.7 and 0.99, so it is well
		// along but not finished.
		Assert.InRange(Fill("retryProgress"), 0.7f, 0.99f);
		EngineLoop.Run(1.5f);
		Assert.False(Shown("panelRetry"));
		Assert.True(Shown("tapMsg"));
		// When the countdown ends, the tower is rebuilt with all 25 platforms, the saved level
		// stays 1 and an interstitial is shown.
		Assert.Equal(25, Platforms.Count(p => !p.destroyed));
		Assert.Equal(1, PlayerPrefs.GetInt("LVL"));
		Assert.Contains("[ad] interstitial shows", output.ToString());
	}

	[Fact]
	public void LongHoldSetsTheBallOnFireForTwoSeconds()
	{
		PlayerPrefs.SetInt("LVL", 10);
		Launch();
		Click("panelMenu");
		Press(true);
		EngineLoop.Run(3.6f);
		Assert.True(scene.player.cantDie);
		Assert.True(Shown("panelPowerOn"));
		Assert.Equal(0.8f, scene.player.playerSpeed, 3);
		Assert.True(scene.player.fireEffect.GetComponent<ParticleSystem>().emission.enabled);
		Assert.Contains("[sound] ignite", output.ToString());
		foreach (blockController unit in Platforms.SelectMany(p => p.GetComponentsInChildren<blockController>()))
		{
			unit.isBlack = true;
		}
		int points = scene.player.currentPoints;
		EngineLoop.Run(0.5f);
		Assert.True(scene.player.isAlive);
		Assert.True(scene.player.currentPoints > points);
		// Half a second later the power's duration bar has drained to between 0.2 and 0.5.
		Assert.InRange(Fill("powerOnDuration"), 0.2f, 0.5f);
		EngineLoop.Run(1.6f);
		Assert.False(scene.player.cantDie);
		Assert.False(Shown("panelPowerOn"));
		// About two seconds after the first checks the power is over: the ball can die again, the
		// panel hides and the speed is back to 2.
		Assert.Equal(2f, scene.player.playerSpeed);
	}

	[Fact]
	public void FloorCompletesTheLevelAndTheNextTapBuildsATallerTower()
	{
		Launch();
		PlayLevel();
		Assert.Equal(GameStatus.Completed, Status);
		Assert.True(Shown("panelCompleted"));
		Assert.Equal("Level 1", Label("levelCompletedLbl"));
		Assert.Equal("+25 points earned!", Label("pointsWon"));
		Assert.Contains("[sound] success", output.ToString());
		Assert.Equal((2, 25), (PlayerPrefs.GetInt("LVL"), PlayerPrefs.GetInt("POINTS")));
		Click("panelMenu");
		Assert.Equal(28, Platforms.Length);
		Assert.Equal(19f, Platforms[0].transform.position.y, 3);
		Assert.Equal("Level 2", Label("currentLevelLbl"));
	}

	[Fact]
	public void VolumeControlMutesDimsAndIsKept()
	{
		Launch();
		Click("soundImage");
		Assert.Equal(0, PlayerPrefs.GetInt("SOUND"));
		// Muting is saved as SOUND 0 and mutes the shared audio source, so the play that follows
		// prints no sound lines.
		Assert.True(scene.ui.audioSource.mute);
		Click("panelMenu");
		Press(true);
		EngineLoop.Run(1f);
		Assert.True(scene.player.currentPoints > 0);
		Assert.DoesNotContain("[sound]", output.ToString());
		Launch();
		Assert.Equal(0.5f, scene.ui.soundImage.color.a);
		Click("soundImage");
		Assert.Equal(1, PlayerPrefs.GetInt("SOUND"));
		Assert.Equal(1f, scene.ui.soundImage.color.a);
	}

	[Fact]
	public void RewardedVideoAddsFiveHundredPointsOnceWatched()
	{
		Launch();
		Click("panelRewardVideo");
		Assert.Contains("[ad] rewarded video shows", output.ToString());
		// While the video plays the panel is not interactable, and scene.Click reports this as a
		// message instead of null.
		Assert.Equal("panelRewardVideo is not interactable", scene.Click("panelRewardVideo"));
		Assert.Equal(0, PlayerPrefs.GetInt("POINTS"));
		// The ads library here rewards one second of engine time after Show, so 1.5 seconds covers
		// it and the 500 points are saved.
		EngineLoop.Run(1.5f);
		Assert.Equal(500, PlayerPrefs.GetInt("POINTS"));
		Assert.Equal("You have 500 points", Label("userPoints"));
		Assert.Null(scene.Click("panelRewardVideo"));
	}

	[Fact]
	public void LockedSkinIsBoughtThenSelectedAndTheBallTakesItsColour()
	{
		PlayerPrefs.SetInt("POINTS", 700);
		Launch();
		Click("skinsBtn");
		Assert.Equal("Your points: 700", Label("skinsUserPoints"));
		Assert.True(Mark(0, "selected"));
		Assert.True(Mark(1, "locked"));
		Click("skin1");
		// The first click on a locked skin buys it, taking 500 of the 700 points, but leaves skin
		// 0 selected. Only the second click selects it.
		Assert.Equal(200, PlayerPrefs.GetInt("POINTS"));
		Assert.False(Mark(1, "locked"));
		Assert.Equal(0, PlayerPrefs.GetInt("SKIN"));
		Click("skin1");
		Assert.True(Mark(1, "selected"));
		Assert.False(Mark(0, "selected"));
		Assert.Equal(Core.GetSkinColor(1), BallMaterial.color);
		Click("closeSkins");
		Assert.False(Shown("panelSkins"));
	}

	[Fact]
	public void RatingPanelShowsADayAfterInstallAndGoodRatingsOpenTheStore()
	{
		// An install date 25 hours old passes the one-day wait, so the rating panel opens at
		// launch.
		PlayerPrefs.SetString("INSTALLDATE", DateTime.UtcNow.AddHours(-25).ToString(CultureInfo.InvariantCulture));
		Launch();
		Assert.True(Shown("panelRate"));
		Click("star4");
		Assert.False(Shown("panelRate"));
		Assert.Contains("[open] market://details?id=com.example.tower", output.ToString());
		Launch();
		Assert.False(Shown("panelRate"));
	}

	[Fact]
	public void CarouselFadesPromotedGamesInTurnAndOpensTheShownOne()
	{
		Launch();
		var ads = scene.Find("panelSelfAds").GetComponent<selfAdsCarroussel>();
		Assert.Equal(("First Game", "first"), (Label("gameName"), ads.vPlayer.clip.name));
		EngineLoop.Run(1f);
		// One second in, the first game's icon is fully opaque. Near six seconds it is fading, and
		// by 6.3 seconds the second game is shown.
		Assert.Equal(1f, ads.iconHolder.color.a);
		EngineLoop.Run(4.8f);
		Assert.InRange(ads.iconHolder.color.a, 0.01f, 0.99f);
		EngineLoop.Run(0.5f);
		Assert.Equal(("Second Game", "second"), (Label("gameName"), ads.vPlayer.clip.name));
		Click("panelSelfAds");
		Assert.Contains("[open] market://details?id=com.example.second", output.ToString());
	}

	[Fact]
	public void InterstitialShowsAtMostOnceAMinute()
	{
		Launch();
		PlayLevel();
		Assert.Equal(1, Printed("[ad] interstitial shows"));
		Click("panelMenu");
		PlayLevel();
		Assert.Equal(GameStatus.Completed, Status);
		// The second level ends within a minute of the first interstitial, so no new one is
		// printed.
		Assert.Equal(1, Printed("[ad] interstitial shows"));
	}

	[Fact]
	public void BackgroundPerLevelFadingPanelAndPulsingTapMessage()
	{
		Launch();
		var background = scene.Find("background").GetComponent<RawImage>();
		background.texture = null;
		scene.ui.NextLevel();
		Assert.Contains(background.texture, background.GetComponent<backgroundController>().backImages);

		Transform tap = scene.Find("tapMsg").transform;
		Assert.InRange(Track(() => tap.localScale.x, 3.5f).Max(), 1.09f, 1.11f);
		var pulse = tap.GetComponent<scaleZoom>();
		pulse.oneShot = true;
		pulse.StartShot();
		var scales = Track(() => tap.localScale.x, 12f);
		Assert.InRange(scales.Max(), 1.09f, 1.11f);
		// With oneShot set, the pulse peaks once at about 1.1. It then stays at scale 1 or below
		// for every frame after the first 400 tracked.
		Assert.True(scales.Skip(400).All(x => x <= 1.001f));

		Click("panelMenu");
		Press(true);
		var power = scene.Find("panelPower").GetComponent<CanvasGroup>();
		EngineLoop.Run(0.3f);
		Assert.InRange(power.alpha, 0.01f, 0.99f);
		EngineLoop.Run(0.5f);
		Assert.Equal(1f, power.alpha);
		Press(false);
		EngineLoop.Run(0.1f);
		// On release the power bar drains below a quarter within 0.1 seconds, and the panel hides
		// within 0.6 seconds.
		Assert.True(Fill("powerProgress") < 0.25f);
		EngineLoop.Run(0.5f);
		Assert.False(Shown("panelPower"));
	}

	[Fact]
	public void PlatformsTurnHelpersFollowAndSplashesFadeOut()
	{
		Launch();
		double angle = Angle(Platforms[0]);
		EngineLoop.Run(3f);
		// The top platform turns 30 degrees in 3 seconds, which is 10 degrees a second. The last
		// argument rounds the check to whole degrees.
		Assert.Equal(30, Angle(Platforms[0]) - angle, 0);
		Assert.Equal(scene.player.transform.position, GameObject.FindGameObjectWithTag("transHelperSmall").transform.position);
		SpriteRenderer splash = Platforms[0].GetComponentsInChildren<SpriteRenderer>().First();
		// A destroyed splash tests false, so -1 marks that it is gone. Before that its alpha
		// passes through values between 0 and 1.
		var alphas = Track(() => splash ? splash.color.a : -1f, 8f);
		Assert.Contains(alphas, a => a > 0f && a < 1f);
		Assert.Equal(-1f, alphas.Last());
	}

	/// <summary>
	/// Reads whether a skin button's named child mark, such as selected or locked, is itself
	/// active.
	/// </summary>
	private bool Mark(int skin, string mark) => scene.Find("skin" + skin).transform.Find(mark).gameObject.activeSelf;
}
