using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

// Does the engine's part at scene load: builds the game's objects in code on the stand-in, wires the
// scripts' public fields and buttons, then makes the scene live. Art is blank placeholders with names.
public class Scene
{
	public Transform canvas;
	public interfaceController ui;
	public playerController player;
	public mapGenerator map;

	public static Scene Build()
	{
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var root = new GameObject("Scene");
		root.SetActive(false);
		Transform r = root.transform;

		var camera = Make("Main Camera", r, "MainCamera");
		camera.AddComponent<Camera>();

		var canvas = Make("Canvas", r, "interfaceController");
		canvas.AddComponent<AudioSource>();
		var ui = canvas.AddComponent<interfaceController>();
		ui.audioSource = camera.AddComponent<AudioSource>();
		ui.audioSuccess = new AudioClip("success");
		ui.soundBuy = new AudioClip("buy");
		Transform c = canvas.transform;

		var background = Add<RawImage>("background", c);
		var back = background.gameObject.AddComponent<backgroundController>();
		back.img = background;
		back.backImages.AddRange(new[] { new Texture2D(1, 1) { name = "back1" }, new Texture2D(1, 1) { name = "back2" } });

		ui.panelMenu = Make("panelMenu", c);
		Button(ui.panelMenu, ui.InitGame);
		Transform menu = ui.panelMenu.transform;
		ui.currentLevelLbl = Add<Text>("currentLevelLbl", menu);
		ui.userPoints = Add<Text>("userPoints", menu);
		ui.tapMsg = Add<Text>("tapMsg", menu, "Tap to play").gameObject;
		var zoom = ui.tapMsg.AddComponent<scaleZoom>();
		zoom.sleepBetweenMin = 500;
		zoom.sleepBetweenMax = 1500;
		ui.soundImage = Add<Image>("soundImage", menu);
		Button(ui.soundImage.gameObject, ui.VolumeControl);
		ui.skinsBtn = Make("skinsBtn", menu);
		Button(ui.skinsBtn, ui.ShowOrHidePanelSkins);
		ui.panelRewardVideo = Make("panelRewardVideo", menu);
		Add<Text>("rewardLbl", ui.panelRewardVideo.transform, "Watch a video: +500 points");
		Button(ui.panelRewardVideo, () => ui.RequestRewarded(1));

		ui.panelSelfAds = Make("panelSelfAds", menu);
		var ads = ui.panelSelfAds.AddComponent<selfAdsCarroussel>();
		ads.iconHolder = Add<RawImage>("icon", ui.panelSelfAds.transform);
		ads.vPlayer = ads.iconHolder.gameObject.AddComponent<VideoPlayer>();
		ads.nameHolder = Add<Text>("gameName", ui.panelSelfAds.transform);
		ads.URLs.AddRange(new[] { "com.example.first", "com.example.second" });
		ads.videos.AddRange(new[] { new VideoClip("first"), new VideoClip("second") });
		ads.names.AddRange(new[] { "First Game", "Second Game" });
		Button(ui.panelSelfAds, ads.OpenGame);

		ui.panelRetry = Make("panelRetry", menu, active: false);
		ui.retryProgress = Add<Image>("retryProgress", ui.panelRetry.transform);
		Button(Make("secondChance", ui.panelRetry.transform), () => ui.RequestRewarded(0));
		Button(Make("skip", ui.panelRetry.transform), ui.SkipSecondChance);
		ui.panelCompleted = Make("panelCompleted", menu, active: false);
		ui.levelCompletedLbl = Add<Text>("levelCompletedLbl", ui.panelCompleted.transform);
		ui.pointsWon = Add<Text>("pointsWon", ui.panelCompleted.transform);

		ui.panelGame = Make("panelGame", c, active: false);
		Transform game = ui.panelGame.transform;
		ui.levelProgress = Add<Image>("levelProgress", game);
		ui.currentLevel = Add<Text>("currentLevel", game);
		ui.nextLevel = Add<Text>("nextLevel", game);
		ui.pointsLbl = Add<Text>("pointsLbl", game);
		ui.panelPower = Make("panelPower", game, active: false);
		ui.panelPower.AddComponent<CanvasGroup>();
		ui.panelPower.AddComponent<effectsUI>();
		ui.powerProgress = Add<Image>("powerProgress", ui.panelPower.transform);
		ui.panelPowerOn = Make("panelPowerOn", game, active: false);
		ui.powerOnDuration = Add<Image>("powerOnDuration", ui.panelPowerOn.transform);
		Button(Make("tutorial", game), ui.ShowPanelTutorial);

		ui.panelTutorial = Make("panelTutorial", c, active: false);
		Add<Text>("tutorialLbl", ui.panelTutorial.transform, "Hold to drop through the coloured platforms, avoid the black ones");
		Button(ui.panelTutorial, ui.ShowPanelTutorial);

		ui.panelSkins = Make("panelSkins", c, active: false);
		ui.skinsUserPoints = Add<Text>("skinsUserPoints", ui.panelSkins.transform);
		for (int i = 0; i < 15; i++)
		{
			int index = i;
			var skin = Make("skin" + i, ui.panelSkins.transform);
			Button(skin, () => ui.ChangeSkin(index));
			Make("selected", skin.transform);
			Make("locked", skin.transform);
			Make("buy", skin.transform);
			ui.allSkins.Add(skin);
		}
		Button(Make("closeSkins", ui.panelSkins.transform), ui.ShowOrHidePanelSkins);

		var rate = Make("panelRate", c).AddComponent<rateUs>();
		rate.PackageName = "com.example.tower";
		for (int i = 1; i <= 5; i++)
		{
			int stars = i;
			Button(Make("star" + i, rate.transform), () => rate.Rate(stars));
		}

		var playerObj = Make("Player", r, "Player");
		playerObj.transform.localScale = Vector3.one * 0.5f;
		playerObj.AddComponent<Renderer>();
		playerObj.AddComponent<AudioSource>();
		var player = playerObj.AddComponent<playerController>();
		player.UI = ui;
		ui.player = player;
		player.fallEffect = Make("fallEffect", playerObj.transform);
		player.fallEffect.AddComponent<ParticleSystem>();
		player.fireEffect = Make("fireEffect", playerObj.transform);
		player.fireEffect.AddComponent<ParticleSystem>();
		player.soundIgnite = new AudioClip("ignite");
		player.standardSkin = new Material("standard");
		for (int i = 6; i <= 14; i++)
		{
			player.allSpecialSkins.Add(new Material("special" + i));
		}

		var followers = new[] { ("transpHelper", 0.6f), ("transHelperSmall", 0.3f) }.Select(f =>
		{
			var helper = Make(f.Item1, r, f.Item1);
			helper.AddComponent<SphereCollider>().radius = f.Item2;
			var follower = helper.AddComponent<playerFollower>();
			follower.player = playerObj;
			follower.UI = ui;
			return helper;
		}).ToList();
		Make("Floor", r, "floor").AddComponent<BoxCollider>().size = new Vector3(20f, 0.2f, 20f);

		var map = Make("Map", r).AddComponent<mapGenerator>();
		map.UI = ui;
		map.back = back;
		map.playerFollower1 = followers[0];
		map.playerFollower2 = followers[1];
		player.mapGen = map;
		ui.mapGen = map;
		map.platformMats.AddRange(new[] { new Material("red"), new Material("green"), new Material("yellow") });
		map.blackmaterial = new Material("black");
		map.middleAxis = Make("axis", prefabs.transform, "block");

		var splash = Make("splash", prefabs.transform);
		splash.AddComponent<SpriteRenderer>();
		splash.AddComponent<AudioSource>();
		splash.AddComponent<destroyAfterSecondsAlpha>();
		player.splashEffect = Make("splashEffect", prefabs.transform);
		player.splashEffect.AddComponent<destroyAfterSecondsAlpha>().alphaTime = 0f;
		// Black units lie on the far side from the ball, which is at x 2.
		foreach (int[] black in new[] { new[] { 3, 4, 5 }, new[] { 4 } })
		{
			var platform = Make("platform", prefabs.transform, "platform");
			platform.AddComponent<parentBlockController>().breakClip = new AudioClip("break");
			platform.AddComponent<rotate>();
			for (int j = 0; j < 8; j++)
			{
				var unit = Make("unit" + j, platform.transform, "block");
				unit.transform.position = new Vector3(2f * (float)Math.Cos(j * Math.PI / 4), 0f, 2f * (float)Math.Sin(j * Math.PI / 4));
				unit.AddComponent<Renderer>();
				unit.AddComponent<BoxCollider>().size = new Vector3(1.6f, 0.5f, 1.6f);
				var block = unit.AddComponent<blockController>();
				block.splash = splash;
				block.isBlack = black.Contains(j);
			}
			map.platformsObj.Add(platform);
		}

		root.SetActive(true);
		return new Scene { canvas = c, ui = ui, player = player, map = map };
	}

	private static GameObject Make(string name, Transform parent, string tag = "Untagged", bool active = true)
	{
		var g = new GameObject(name) { tag = tag };
		g.transform.parent = parent;
		g.SetActive(active);
		return g;
	}

	private static T Add<T>(string name, Transform parent, string text = null) where T : Component, new()
	{
		T c = Make(name, parent).AddComponent<T>();
		if (c is Text label)
		{
			label.text = text ?? "";
		}
		return c;
	}

	private static void Button(GameObject g, Action onClick) => g.AddComponent<Button>().onClick.AddListener(onClick);

	public GameObject Find(string name) => canvas.GetComponentsInChildren<Transform>().Select(t => t.gameObject).First(g => g.name == name);

	// Clicks the live button of that name, as a tap would; says why when it can't.
	public string Click(string name)
	{
		Button button = canvas.GetComponentsInChildren<Button>().FirstOrDefault(b => b.gameObject.name == name && b.gameObject.activeInHierarchy);
		if (button == null)
		{
			return name + " is not on screen";
		}
		if (!button.interactable)
		{
			return name + " is not interactable";
		}
		button.onClick.Invoke();
		return null;
	}

	// What the player sees: each live object under the canvas with its text or fill, then the game.
	public string View()
	{
		var s = new StringBuilder();
		Describe(canvas, 0, s);
		int left = GameObject.FindGameObjectsWithTag("platform").Count(p => !p.GetComponent<parentBlockController>().destroyed);
		s.Append($"status {map.gameStatus} | ball y {player.transform.position.y:0.00} alive {player.isAlive} moving {player.isMoving} | platforms {left} | points {player.currentPoints}");
		return s.ToString();
	}

	private static void Describe(Transform t, int depth, StringBuilder s)
	{
		GameObject g = t.gameObject;
		if (!g.activeInHierarchy)
		{
			return;
		}
		s.Append(new string(' ', depth * 2)).Append(g.name);
		Text text = g.GetComponent<Text>();
		Image image = g.GetComponent<Image>();
		RawImage raw = g.GetComponent<RawImage>();
		if (text != null)
		{
			s.Append($" \"{text.text}\"");
		}
		if (image != null)
		{
			s.Append($" fill {image.fillAmount:0.00}");
		}
		if (raw != null)
		{
			s.Append($" texture {raw.texture?.name ?? "none"}");
		}
		float alpha = new[] { text?.color.a, image?.color.a, raw?.color.a, g.GetComponent<CanvasGroup>()?.alpha }.Min() ?? 1f;
		if (alpha < 1f)
		{
			s.Append($" alpha {alpha:0.00}");
		}
		if (g.GetComponent<Button>() is Button button && !button.interactable)
		{
			s.Append(" (not interactable)");
		}
		s.AppendLine();
		foreach (Transform child in t)
		{
			Describe(child, depth + 1, s);
		}
	}
}
