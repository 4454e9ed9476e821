/*
 * Checks single rules by calling game methods directly instead of only playing. Tests cover unit
 * materials, breaking a platform once, menu and retry states, second chance and skip, skin prices,
 * power-on timing, bounce targets, the rating wait and the interstitial interval. Each one still
 * launches the scene first, except the interstitial check, which needs only prefs.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules and branches that the jobs rest on.
public class RuleTests : GameTest
{
	[Fact]
	public void UnitsAreBlackOnlyWithTheFlagAndAPlatformBreaksOnce()
	{
		Launch();
		var normal = new Material("normal");
		var black = new Material("black");
		GameObject prefab = scene.map.platformsObj[0];
		var plain = UnityEngine.Object.Instantiate(prefab, Vector3.up * 40f, Quaternion.identity).GetComponent<parentBlockController>();
		plain.SetUnitsMaterials(normal, black, false);
		// With the flag off, no unit is black and every renderer gets the normal material.
		Assert.All(plain.GetComponentsInChildren<blockController>(), u => Assert.False(u.isBlack));
		Assert.All(plain.GetComponentsInChildren<Renderer>(), r => Assert.Same(normal, r.material));
		var dark = UnityEngine.Object.Instantiate(prefab, Vector3.up * 50f, Quaternion.identity).GetComponent<parentBlockController>();
		dark.SetUnitsMaterials(normal, black, true);
		var marked = prefab.transform.GetComponentsInChildren<blockController>().Select(u => u.isBlack);
		// With the flag on, the units that turn black are exactly those the prefab marks, and only
		// those get the black material.
		Assert.Equal(marked, dark.GetComponentsInChildren<blockController>().Select(u => u.isBlack));
		Assert.Equal(marked, dark.GetComponentsInChildren<Renderer>().Select(r => r.material == black));

		EngineLoop.Step();
		// Starting the break twice in a row scores one point and plays one sound, so the second
		// call does nothing.
		plain.StartCoroutine(plain.DestroyPlatform());
		plain.StartCoroutine(plain.DestroyPlatform());
		Assert.True(plain.destroyed);
		Assert.Equal(1, scene.player.currentPoints);
		Assert.Equal(1, Printed("[sound] break"));
		Assert.All(plain.GetComponentsInChildren<Collider>(), c => Assert.False(c.enabled));
		EngineLoop.Run(1.6f);
		Assert.Empty(plain.GetComponentsInChildren<blockController>());
	}

	[Fact]
	public void MenuShowsRetryOnlyWhenAskedAndAPlainMenuHidesIt()
	{
		Launch();
		scene.ui.ShowPanelMenu(showRetry: true);
		// Asking for retry sets the Retry status and shows the retry panel instead of the tap
		// message. A plain call returns to Menu without changing the level.
		Assert.Equal(GameStatus.Retry, Status);
		Assert.True(Shown("panelRetry"));
		Assert.False(Shown("tapMsg"));
		Assert.False(Shown("panelCompleted"));
		scene.ui.ShowPanelMenu();
		Assert.Equal(GameStatus.Menu, Status);
		Assert.False(Shown("panelRetry"));
		Assert.True(Shown("tapMsg"));
		Assert.Equal(1, PlayerPrefs.GetInt("LVL"));
	}

	[Fact]
	public void SecondChanceGoesOnAfterTheVideoAndSkipRebuildsAtOnce()
	{
		Launch();
		DieOnBlack();
		Click("secondChance");
		Assert.Equal(GameStatus.Retry, Status);
		// The second-chance video rewards after one second, so 1.5 seconds later play resumes with
		// the ball alive.
		EngineLoop.Run(1.5f);
		Assert.Equal(GameStatus.Playing, Status);
		Assert.True(scene.player.isAlive);
		Press(true);
		EngineLoop.Run(1.5f);
		Assert.Equal(GameStatus.Retry, Status);
		Click("skip");
		Assert.Equal(GameStatus.Menu, Status);
		Assert.False(Shown("panelRetry"));
		Assert.Equal(25, Platforms.Count(p => !p.destroyed));
		Assert.True(scene.player.isAlive);
	}

	[Fact]
	public void SkinTiersCostMoreTooFewPointsBuyNothingAndHighSkinsTakeTheirMaterial()
	{
		PlayerPrefs.SetInt("POINTS", 6500);
		Launch();
		Click("skinsBtn");
		// Starting from 6500 points, each purchase takes 500, 1000, 2000 and 3000 in turn, ending
		// at 0. None of these purchases changes the selected skin.
		foreach (var (skin, left) in new[] { (5, 6000), (8, 5000), (11, 3000), (14, 0) })
		{
			Click("skin" + skin);
			Assert.Equal((left, 1), (PlayerPrefs.GetInt("POINTS"), PlayerPrefs.GetInt("SKIN" + skin)));
		}
		// With no points left, clicking a locked skin neither buys nor selects it.
		Click("skin13");
		Assert.Equal((0, 0, 0), (PlayerPrefs.GetInt("POINTS"), PlayerPrefs.GetInt("SKIN13"), PlayerPrefs.GetInt("SKIN")));
		Click("skin14");
		Assert.Equal("special14", BallMaterial.name);
		Click("skin5");
		Assert.Equal("standard", BallMaterial.name);
	}

	[Fact]
	public void PowerOnWhileOnDoesNotExtendIt()
	{
		Launch();
		scene.player.StartCoroutine(scene.player.PowerOn());
		EngineLoop.Run(1f);
		scene.player.StartCoroutine(scene.player.PowerOn());
		// A second PowerOn one second in does not extend the power: it has ended about two seconds
		// after the first call.
		EngineLoop.Run(1.1f);
		Assert.False(scene.player.cantDie);
		EngineLoop.Run(1f);
		Assert.Equal(2f, scene.player.playerSpeed);
	}

	[Fact]
	public void ReleaseAimsAtTheHighestPlatformLeftOrAtTheFloor()
	{
		Launch();
		Click("panelMenu");
		Press(true);
		EngineLoop.Run(1f);
		Press(false);
		Assert.Equal(Platforms.Where(p => !p.destroyed).Max(p => p.transform.position.y), scene.player.bounceBlockPos.y);
		// The bounce aims 5 units above the highest live platform, and at 0.5 once every platform
		// is destroyed.
		Assert.Equal(scene.player.bounceBlockPos.y + 5f, scene.player.bouncePos.y);
		foreach (parentBlockController platform in Platforms)
		{
			platform.destroyed = true;
		}
		Press(true);
		Press(false);
		Assert.Equal(0.5f, scene.player.bounceBlockPos.y);
	}

	[Fact]
	public void RatingPanelWaitsADayAndLowRatingsOpenNothing()
	{
		Launch();
		// At first launch the install date is fresh, so the rating panel stays hidden until the
		// date is a day old.
		Assert.False(Shown("panelRate"));
		PlayerPrefs.SetString("INSTALLDATE", DateTime.UtcNow.AddHours(-25).ToString(CultureInfo.InvariantCulture));
		Launch();
		Click("star3");
		Assert.False(Shown("panelRate"));
		Assert.Equal(3, PlayerPrefs.GetInt("RATESCORE"));
		Assert.DoesNotContain("[open]", output.ToString());
	}

	[Fact]
	public void InterstitialIsAllowedOnlyAMinuteAfterTheLastOneSeen()
	{
		PlayerPrefs.SetString("PREVAD", DateTime.UtcNow.AddSeconds(-50).ToString(CultureInfo.InvariantCulture));
		// A last view 50 seconds ago blocks the interstitial, and 70 seconds ago allows it.
		// Recording a view now blocks it again.
		Assert.False(Core.AllowInterstitial());
		PlayerPrefs.SetString("PREVAD", DateTime.UtcNow.AddSeconds(-70).ToString(CultureInfo.InvariantCulture));
		Assert.True(Core.AllowInterstitial());
		Core.FakeViewInterstitial();
		Assert.False(Core.AllowInterstitial());
	}
}
