using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from cleared prefs and plays the scene that the start program builds, as a player would.
public abstract class GameTest : IDisposable
{
	private readonly TextWriter console = Console.Out;
	protected readonly StringWriter output = new StringWriter();
	protected Scene scene;

	protected GameTest()
	{
		Console.SetOut(output);
		PlayerPrefs.DeleteAll();
	}

	public void Dispose() => Console.SetOut(console);

	protected void Launch()
	{
		EngineLoop.Reset();
		scene = Scene.Build();
		EngineLoop.Step();
	}

	protected void Click(string name)
	{
		Assert.Null(scene.Click(name));
		EngineLoop.Step();
	}

	protected void Press(bool pressed)
	{
		EngineLoop.SetMouseButton(pressed);
		EngineLoop.Step();
	}

	// Taps to play and holds until the ball is at the floor.
	protected void PlayLevel()
	{
		Click("panelMenu");
		Press(true);
		EngineLoop.Run(6f);
		Press(false);
	}

	// Makes every unit of the top platform black, then drops onto it.
	protected void DieOnBlack()
	{
		foreach (blockController unit in Platforms[0].GetComponentsInChildren<blockController>())
		{
			unit.isBlack = true;
		}
		Click("panelMenu");
		Press(true);
		EngineLoop.Run(1.5f);
		Press(false);
	}

	protected List<float> Track(Func<float> value, float seconds)
	{
		var values = new List<float>();
		for (int i = 0; i < seconds / EngineLoop.FrameTime; i++)
		{
			EngineLoop.Step();
			values.Add(value());
		}
		return values;
	}

	protected bool Shown(string name) => scene.Find(name).activeInHierarchy;

	protected string Label(string name) => scene.Find(name).GetComponent<Text>().text;

	protected float Fill(string name) => scene.Find(name).GetComponent<Image>().fillAmount;

	protected float BallY => scene.player.transform.position.y;

	protected Material BallMaterial => scene.player.GetComponent<Renderer>().material;

	protected GameStatus Status => scene.map.gameStatus;

	protected int Printed(string text) => output.ToString().Split(text).Length - 1;

	// Live platforms, top first.
	protected parentBlockController[] Platforms => GameObject.FindGameObjectsWithTag("platform")
		.Select(p => p.GetComponent<parentBlockController>()).OrderByDescending(p => p.transform.position.y).ToArray();

	// How far a platform has turned about the axis, from its first unit, in degrees.
	protected static double Angle(parentBlockController platform)
	{
		Vector3 d = platform.transform.Find("unit0").position - platform.transform.position;
		return Math.Atan2(-d.z, d.x) * 180 / Math.PI;
	}
}
