/*
 * Runs the game without a window: one frame of the boot scene to see which scene it asks for, then
 * Level0 built and stepped frame by frame. A W press drives toward the obstacles, with a boost at
 * frame 150, printing a report every 50 frames or whenever the counter text changes. After the win
 * it steers right and presses the next-level button.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the boot scene, then plays Level0 as a player would, printing what happens.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Console.WriteLine("== Boot scene");
		new GameObject("PreloadGame").AddComponent<PreloadGame>();
		Engine.Step();
		Console.WriteLine("Scene asked for: build index " + SceneManager.loadedScene);

		Console.WriteLine("== Level0");
		Level0.Build();
		var level = LevelController.Instance;
		var truck = level.MonsterTrucks[PlayerPrefsData.GetBalloon()].GetComponent<CarMovement>();
		Frames(10);
		Console.WriteLine("Counter: " + level.counterText.text);

		Console.WriteLine("== W held: drive into the obstacles");
		Input.Press(KeyCode.W);
		// Stops at whichever comes first, the completion image or 1000 frames, which is 20 seconds
		// at 0.02 s per frame.
		for (int frame = 1; frame <= 1000 && !level.completeImg.gameObject.activeSelf; frame++)
		{
			if (frame == 150)
			{
				Console.WriteLine("== Boost button");
				truck.Boost();
			}
			// Read before the step so that a change made during this frame can be detected.
			string counter = level.counterText.text;
			Engine.Step();
			if (frame % 50 == 0 || counter != level.counterText.text)
				Report(truck, level);
		}
		Console.WriteLine("== Level won, completion image shown: " + level.completeImg.gameObject.activeSelf);

		Console.WriteLine("== D held: steer right");
		Input.Press(KeyCode.D);
		Frames(30);
		// A release counts only on the next step, which is why one more step follows.
		Input.Release(KeyCode.D);
		Engine.Step();
		Report(truck, level);

		Console.WriteLine("== Next level button");
		level.NextLevel();
		Engine.Step();
		Console.WriteLine("Scene asked for: " + SceneManager.loadedScene);
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Step();
	}

	static void Report(CarMovement truck, LevelController level)
	{
		Console.WriteLine($"t={Time.time:0.00}s speed {truck.MovSpeed:0.0} position {truck.transform.position} " +
			$"score {level.scoreText.text} counter {level.counterText.text}");
	}
}
