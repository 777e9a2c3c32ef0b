/*
 * Exercises the game's runtime behaviour by stepping a simulated engine frame by frame and
 * checking object state and the console log: driving, steering, boosts, smashing obstacles,
 * losses, the goal, ads, sounds and scene changes. The constructor clears static state and sends
 * Console output into a StringWriter, so log checks see only the current test's messages. Level
 * builds the test level with Level0.Build, keeps the first truck's CarMovement and lets ten frames
 * run. Touch fires a tagged trigger at the truck, while Frames and Hold advance the engine. Tests
 * that use truck, root or Touch must call Level first.
 */
using System;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game keeps static state: one test at a time, each from an empty scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
	/// <summary>
	/// Receives every Console write, so sounds and ads appear here as lines such as "Sound: motor
	/// (loop)", which tests search for or split by line.
	/// </summary>
	readonly StringWriter log = new();
	/// <summary>
	/// Set only by Level; Touch and the obstacle lookups read it.
	/// </summary>
	GameObject root;
	CarMovement truck;

	public JobTests()
	{
		Engine.Reset();
		DOTween.KillAll();
		// With NoTimes at zero the third Finish in a test is the first to show an ad, and
		// AdmobFirstInsterstitial set to true selects the Google interstitial.
		AdController.NoTimes = 0;
		AdController.AdmobFirstInsterstitial = true;
		GameStatus.fromBack = false;
		// Output written before this line goes elsewhere, so a test's log starts empty.
		Console.SetOut(log);
	}

	string Log => log.ToString();
	/// <summary>
	/// Read from eulerAngles, so it is in 0–360: a right turn from straight ahead reads 5–90, a
	/// left turn 270–355.
	/// </summary>
	float Yaw => truck.transform.eulerAngles.y;

	/// <summary>
	/// Timing checks count frames at about 50 per second, e.g. 50 frames scroll the material offset
	/// by one unit and 250 frames cover the five-second piece lifetime.
	/// </summary>
	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Step();
	}

	/// <summary>
	/// The key is never released here; it stays held in later frames until Input.Release, so
	/// holding W and then D drives and steers together.
	/// </summary>
	static void Hold(KeyCode key, int frames)
	{
		Input.Press(key);
		Frames(frames);
	}

	LevelController Level()
	{
		root = Level0.Build();
		truck = LevelController.Instance.MonsterTrucks[0].GetComponent<CarMovement>();
		// Tests start after the level's first ten updates.
		Frames(10);
		return LevelController.Instance;
	}

	void Touch(string tag)
	{
		// The trigger with this tag is fired at the truck's current position, and one step lets
		// the game respond.
		Level0.Trigger(root, tag, truck.transform.position);
		Engine.Step();
	}

	/// <summary>
	/// The first step runs PreloadGame, which relays one update and asks for scene "1"; the second
	/// step shows the relay still runs afterwards.
	/// </summary>
	[Fact]
	public void BootCreatesTheUpdaterAndAsksForScene1()
	{
		int relayed = 0;
		Updater.onUpdate += () => relayed++;
		new GameObject("PreloadGame").AddComponent<PreloadGame>();
		Engine.Step();
		Assert.Equal(1, relayed);
		Assert.Equal("1", SceneManager.loadedScene);
		Engine.Step();
		Assert.Equal(2, relayed);
	}

	[Fact]
	public void UpdaterRelaysTheFrameEvents()
	{
		int updates = 0, fixedUpdates = 0, lateUpdates = 0;
		Assert.NotNull(Updater.Instance);
		Updater.onUpdate += () => updates++;
		Updater.onFixedUpdate += () => fixedUpdates++;
		Updater.onLateUpdate += () => lateUpdates++;
		Frames(2);
		Assert.Equal((2, 2, 2), (updates, fixedUpdates, lateUpdates));
	}

	/// <summary>
	/// The selector wraps: Prev from item 0 shows item 2, then two Next calls go 2→0→1. The gallery
	/// turns one degree per frame, so 10 frames give 10 degrees.
	/// </summary>
	[Fact]
	public void GalleryKeepsOneItemActiveAndTurns()
	{
		var select = new GameObject("Arrows").AddComponent<ArrowSelect>();
		select.items = new[] { new GameObject("0"), new GameObject("1"), new GameObject("2") };
		select.items[1].SetActive(false);
		select.items[2].SetActive(false);
		select.Prev();
		Assert.Equal(new[] { false, false, true }, select.items.Select(i => i.activeSelf));
		select.Next();
		select.Next();
		Assert.Equal(new[] { false, true, false }, select.items.Select(i => i.activeSelf));
		var gallery = new GameObject("Gallery").AddComponent<RotateGallery>();
		Frames(10);
		Assert.Equal(10, gallery.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void LevelStartsWithTheSelectedTruckAndPoolsTheWrecks()
	{
		// Picks truck index 1, which must be the only active truck and the camera's target.
		PlayerPrefs.SetInt("Balloon", 1);
		Level0.Build();
		var level = LevelController.Instance;
		Assert.Equal(new[] { false, true }, level.MonsterTrucks.Select(t => t.activeSelf));
		Assert.Same(level.MonsterTrucks[1].transform, level.camera.target);
		Frames(5);
		// After five frames the counter is still unset; it reads "0/4" once 56 frames have run.
		Assert.Null(level.counterText.text);
		Frames(51);
		Assert.Equal("0/4", level.counterText.text);
		Assert.Equal(0, level.FadeImage.color.a, 3);
		// The coche1 pool hands out two items and throws on the third request.
		level.GetItem(LevelController.items.coche1);
		Assert.NotNull(level.GetItem(LevelController.items.coche1));
		Assert.Throws<ArgumentOutOfRangeException>(() => level.GetItem(LevelController.items.coche1));
	}

	[Fact]
	public void WDrivesAlongTheForwardAxisUpToMaxSpeedThenCoastsToAStop()
	{
		Level();
		// A yaw of 90 makes forward point along +x, so the drive must stay on the x axis with z
		// near zero.
		truck.transform.rotation = Quaternion.Euler(0, 90, 0);
		var wheel = truck.AllWheels[3].transform.localRotation;
		Hold(KeyCode.W, 300);
		Assert.Equal(truck.MaxSpeed, truck.MovSpeed, 0);
		Assert.True(truck.transform.position.x > 30 && Math.Abs(truck.transform.position.z) < 0.01f);
		Assert.NotEqual(wheel, truck.AllWheels[3].transform.localRotation);
		Input.Release(KeyCode.W);
		Frames(300);
		Assert.Equal(0, truck.MovSpeed);
		// Releasing C makes the truck apply the CoM child's local position as the rigidbody's
		// center of mass in the next step.
		truck.CoM.transform.localPosition = new Vector3(0, -2, 0);
		Input.Release(KeyCode.C);
		Engine.Step();
		Assert.Equal(-2, truck.GetComponent<Rigidbody>().centerOfMass.y);
		Input.Press(KeyCode.W);
		// 100 steps of 0.01 s, one second of game time, must bring speed from rest into 2–2.5.
		for (int i = 0; i < 100; i++)
			Engine.Step(0.01f);
		Assert.InRange(truck.MovSpeed, 2, 2.5f);
	}

	[Fact]
	public void SwitchedPedalReversesToMinSpeedSteersInvertedAndStopsAtZero()
	{
		Level();
		// The pedal switches to reverse and the switcher shows brakeSprite; throttle then drives
		// toward MinSpeed, negative z, and D turns left.
		truck.SwitchBrake();
		Assert.Same(truck.brakeSprite, truck.switcher.sprite);
		truck.Throttle(true);
		Frames(200);
		Assert.Equal(truck.MinSpeed, truck.MovSpeed, 0);
		Assert.True(truck.transform.position.z < -5);
		Hold(KeyCode.D, 10);
		Assert.InRange(Yaw, 270, 355);
		truck.Throttle(false);
		Frames(150);
		Assert.Equal(0, truck.MovSpeed);
	}

	[Fact]
	public void SteeringTurnsTheTruckAndFrontWheelsWithTheSoundAfterHalfASecond()
	{
		Level();
		// W is still held when D is pressed, so the truck moves while it turns.
		Hold(KeyCode.W, 50);
		Hold(KeyCode.D, 10);
		Assert.InRange(Yaw, 5, 90);
		Assert.DoesNotContain("marchatras", Log);
		// The reverse sound starts only after about half a second of steering, 60 frames here, and
		// stops on the step after D is released.
		Frames(50);
		Assert.Contains("Sound: marchatras (loop)", Log);
		Assert.Equal(35, truck.Wheels[0].transform.localRotation.eulerAngles.y, 1);
		Input.Release(KeyCode.D);
		Engine.Step();
		Assert.Contains("Sound stopped: marchatras", Log);
	}

	[Fact]
	public void HornPlaysAndCamerasCycleButNotWhileBoosting()
	{
		Level();
		truck.Bocina();
		Assert.Contains("Sound: bocina", Log);
		// With three cameras, five switches from index 0 go 1, 2, 0, 1, 2.
		for (int i = 0; i < 5; i++)
			truck.SwitchCamera();
		Assert.Equal(new[] { false, false, true }, truck.Cameras.Select(c => c.activeSelf));
		float z = truck.Cameras[2].transform.localPosition.z;
		// While boosting, a switch is ignored and camera 2 keeps its z, even after 100 frames.
		truck.Boost();
		truck.SwitchCamera();
		Frames(100);
		Assert.Equal(new[] { false, false, true }, truck.Cameras.Select(c => c.activeSelf));
		Assert.Equal(z, truck.Cameras[2].transform.localPosition.z);
	}

	[Fact]
	public void BoostPickupRampsSpeedPullsTheCameraBackAndGreysTheButton()
	{
		Level();
		truck.transform.rotation = Quaternion.Euler(0, 90, 0);
		var camera = truck.Cameras[0].transform;
		float z = camera.localPosition.z;
		Touch("Boost");
		Assert.True(truck.boosting && truck.boostParticle.activeSelf);
		Assert.Contains("Sound: boost", Log);
		// Speed reaches 32 and the camera pulls back by 2.5 within 99 frames. The boost ends
		// before frame 199, speed drops to 14 or more, and the button stays greyed until about
		// frame 609.
		Frames(99);
		Assert.Equal(32, truck.MovSpeed, 0);
		Assert.Equal(z - 2.5f, camera.localPosition.z, 2);
		Frames(100);
		Assert.False(truck.boosting || truck.boostParticle.activeSelf);
		Assert.InRange(truck.MovSpeed, 14, truck.MaxSpeed);
		Assert.False(truck.boostButton.interactable);
		Frames(410);
		Assert.True(truck.boostButton.interactable);
	}

	[Fact]
	public void SmashingSwapsEachObstacleForItsWreckAndScoresAndTheLastWins()
	{
		var level = Level();
		var obstacles = root.transform.GetComponentsInChildren<DestructibleObject>();
		// Placing the truck 1.5 units short of the first obstacle is close enough to smash it in
		// one step.
		truck.transform.position = obstacles[0].transform.position - new Vector3(0, 0, 1.5f);
		Engine.Step();
		Assert.False(obstacles[0].gameObject.activeSelf);
		// The wreck's pieces sit under a parent named after the pool item and placed where the
		// obstacle stood.
		var wreck = level.GetComponentsInChildren<Trozo>()[0].transform.parent;
		Assert.Equal("coche1 wreck", wreck.gameObject.name);
		Assert.Equal(obstacles[0].transform.position, wreck.position);
		Assert.Equal("1/4", level.counterText.text);
		// The score must fall between 10 and 29 for one smash.
		Assert.InRange(int.Parse(level.scoreText.text), 10, 29);
		Assert.Contains("Sound: bocina", Log);
		foreach (var obstacle in obstacles.Skip(1))
		{
			truck.transform.position = obstacle.transform.position;
			Frames(2);
		}
		Assert.Equal("4/4", level.counterText.text);
		Assert.True(level.completeImg.gameObject.activeSelf);
	}

	[Fact]
	public void WreckPiecesShowParticlesHalfTheTimeAndGoAfterFiveSeconds()
	{
		// Forty pieces give the half-chance particles a spread. The 1–39 range only rules out all
		// or none.
		var pieces = Enumerable.Range(0, 40).Select(i => new GameObject("Trozo").AddComponent<Trozo>()).ToArray();
		foreach (var piece in pieces)
		{
			piece.particles = new[] { new GameObject("Particles") };
			piece.particles[0].SetActive(false);
		}
		Frames(250);
		Assert.InRange(pieces.Count(p => p.particles[0].activeSelf), 1, 39);
		// Pieces are alive after 250 frames and gone one step later; a destroyed Unity object
		// converts to false.
		Assert.True(pieces[0]);
		Engine.Step();
		Assert.All(pieces, p => Assert.False(p.gameObject));
	}

	[Fact]
	public void TippedOverForTwoSecondsPutsTheTruckBackUnlessItRightsItself()
	{
		Level();
		truck.transform.position = new Vector3(5, 0, 0);
		// A 90-degree roll for 90 frames followed by upright shows the two-second timer restarts
		// when the truck rights itself.
		truck.transform.rotation = Quaternion.Euler(0, 0, 90);
		Frames(90);
		truck.transform.rotation = Quaternion.identity;
		Frames(100);
		// A 40-degree roll (320) never counts as tipped, while a 60-degree roll (300) moves the
		// truck back to the origin with zero roll only between 99 and 101 frames.
		truck.transform.rotation = Quaternion.Euler(0, 0, 320);
		Frames(110);
		Assert.Equal(5, truck.transform.position.x);
		truck.transform.rotation = Quaternion.Euler(0, 0, 300);
		Frames(99);
		Assert.Equal(5, truck.transform.position.x);
		Frames(2);
		Assert.Equal(Vector3.zero, truck.transform.position);
		Assert.Equal(0, truck.transform.eulerAngles.z);
	}

	[Fact]
	public void OnlyTheThirdLossOpensTheContinuePanelAndTheVideoResumesPlayAndSteering()
	{
		var level = Level();
		// The panel must stay hidden before each of the first three losses and appear only after
		// the third.
		for (int loss = 1; loss <= 3; loss++)
		{
			Assert.False(level.continuePanel.activeSelf);
			Touch("Lose");
		}
		Assert.True(level.continuePanel.activeSelf);
		Assert.False(level.playing);
		Assert.Contains("Sound stopped: motor", Log);
		// Clears earlier output so the arranque and motor lines checked below come from the
		// restart after the video.
		log.GetStringBuilder().Clear();
		level.ShowVideo();
		Assert.False(level.continuePanel.activeSelf);
		Assert.True(level.playing);
		Assert.Contains("Sound: arranque", Log);
		Frames(110);
		Assert.Contains("Sound: motor (loop)", Log);
		Hold(KeyCode.W, 50);
		Hold(KeyCode.D, 10);
		Assert.InRange(Yaw, 5, 90);
	}

	[Fact]
	public void GoalResetsTheTruckStopsPlayAndShowsTheCompletion()
	{
		var level = Level();
		// Reaching z 90 triggers the goal, which resets the truck, saves Challenge0 as 1 and sets
		// fromBack.
		truck.transform.position = new Vector3(0, 0, 90);
		Engine.Step();
		Assert.Equal(Vector3.zero, truck.transform.position);
		Assert.False(level.playing);
		Assert.Contains("Sound stopped: motor", Log);
		Assert.Equal(1, PlayerPrefs.GetInt("Challenge0"));
		Assert.True(GameStatus.fromBack);
		Frames(150);
		// After 150 frames every completion image and the fade must be fully opaque.
		Assert.All(level.completeImg.GetComponentsInChildren<Image>().Append(level.FadeImage), i => Assert.Equal(1, i.color.a, 3));
	}

	[Fact]
	public void EveryThirdFinishShowsTheInterstitialOfTheChosenNetwork()
	{
		var level = Level();
		level.Finish();
		level.Finish();
		Assert.DoesNotContain("Ad shown", Log);
		level.Finish();
		Assert.Contains("Ad shown: GoogleMobileAds.Api.InterstitialAd", Log);
		// From here the Audience Network interstitial is chosen; three more finishes make the
		// sixth in total, which shows it.
		AdController.AdmobFirstInsterstitial = false;
		for (int i = 0; i < 3; i++)
			level.Finish();
		Assert.Contains("Ad shown: AudienceNetwork.InterstitialAd", Log);
		// A finish also reloads Level0 on the next step.
		Engine.Step();
		Assert.Equal("Level0", SceneManager.loadedScene);
	}

	[Fact]
	public void LeavingLoadsTheNextLevelOrTheSplashScene()
	{
		var level = Level();
		level.Return();
		Engine.Step();
		Assert.Equal("SplashScene", SceneManager.loadedScene);
		level.NextLevel();
		Engine.Step();
		Assert.Equal("Level1", SceneManager.loadedScene);
		// Level 2 is treated as the last, so NextLevel goes to the splash scene.
		level.Level = 2;
		level.NextLevel();
		Engine.Step();
		Assert.Equal("SplashScene", SceneManager.loadedScene);
		Level();
		Frames(110);
		// After the level starts, one frame of Escape leaves for the splash scene, sets fromBack
		// and stops the motor.
		Hold(KeyCode.Escape, 1);
		Assert.Equal("SplashScene", SceneManager.loadedScene);
		Assert.True(GameStatus.fromBack);
		Assert.Contains("Sound stopped: motor", Log);
	}

	[Fact]
	public void SlowZonesHalveSpeedAndEndTheBoost()
	{
		Level();
		var body = truck.GetComponent<Rigidbody>();
		Hold(KeyCode.W, 100);
		float speed = truck.MovSpeed;
		body.velocity = new Vector3(4, 1, 6);
		body.angularVelocity = new Vector3(2, 2, 2);
		// Holder halves MovSpeed, zeroes the horizontal velocity and the spin but keeps the
		// vertical velocity of 1.
		Touch("Holder");
		Assert.InRange(truck.MovSpeed, speed / 2, speed / 2 + 0.1f);
		Assert.Equal(new Vector3(0, 1, 0), body.velocity);
		Assert.Equal(Vector3.zero, body.angularVelocity);
		var camera = truck.Cameras[0].transform;
		float z = camera.localPosition.z;
		truck.Boost();
		Frames(50);
		body.velocity = new Vector3(4, 1, 6);
		// Holder0 ends a running boost and cuts the horizontal velocity, and the camera returns to
		// its old z within 50 frames.
		Touch("Holder0");
		Assert.False(truck.boosting);
		Assert.Equal(new Vector3(2, 1, 2), body.velocity);
		Frames(50);
		Assert.Equal(z, camera.localPosition.z, 2);
		// The truck is moved away from the trigger area and W released, so later speeds come from
		// boosts and Holder touches alone.
		truck.transform.position = new Vector3(-30, 0, 0);
		Input.Release(KeyCode.W);
		truck.Boost();
		Frames(150);
		Touch("Holder");
		Assert.InRange(truck.MovSpeed, 7, 7.5f);
		truck.Boost();
		Frames(50);
		Touch("Holder");
		Frames(50);
		Assert.InRange(truck.MovSpeed, 10, 11);
	}

	[Fact]
	public void PedestrianWalksItsWaypointsOnlyWhilePlaying()
	{
		var level = Level();
		// The first Character under the level walks its waypoints: z 3–5 after 100 frames, facing
		// 180 after 400, and frozen once playing is false.
		var pedestrian = root.transform.GetComponentsInChildren<Character>()[0].transform;
		Frames(100);
		Assert.InRange(pedestrian.position.z, 3, 5);
		Frames(300);
		Assert.Equal(180, pedestrian.eulerAngles.y, 1);
		level.playing = false;
		var position = pedestrian.position;
		Frames(10);
		Assert.Equal(position, pedestrian.position);
	}

	[Fact]
	public void MaterialOffsetScrollsOneUnitASecond()
	{
		var renderer = new GameObject("Road").AddComponent<MeshRenderer>();
		renderer.gameObject.AddComponent<MAtOffset>();
		Frames(50);
		Assert.Equal(1, renderer.material.GetTextureOffset("_MainTex").y, 3);
	}

	[Fact]
	public void ObstacleCollidersAreEnabledOnlyNearTheTruck()
	{
		Level();
		var colliders = root.transform.GetComponentsInChildren<ObstacleCollider>().Select(o => o.GetComponent<Collider>()).ToArray();
		// Only colliders near the truck are enabled: the first two at the start, the last two
		// after moving the truck to z 40.
		Assert.Equal(new[] { true, true, false, false }, colliders.Select(c => c.enabled));
		truck.transform.position = new Vector3(0, 0, 40);
		Engine.Step();
		Assert.Equal(new[] { false, false, true, true }, colliders.Select(c => c.enabled));
	}

	[Fact]
	public void CameraKeepsItsOffsetToTheTruck()
	{
		var level = Level();
		Hold(KeyCode.W, 100);
		Assert.True(truck.transform.position.z > 1);
		// The camera must stay within 0.001 of the offset (0, 5, -10) from the truck after it has
		// driven.
		Assert.True(Vector3.Distance(level.camera.transform.position - truck.transform.position, new Vector3(0, 5, -10)) < 0.001f);
	}

	[Fact]
	public void SoundsLoopUntilStoppedAndTheAlarmPlaysOnce()
	{
		Level();
		var sounds = SoundsManager.Instance;
		log.GetStringBuilder().Clear();
		sounds.PlaySound(SoundsManager.sounds.motor);
		sounds.PlaySound(SoundsManager.sounds.marchatras);
		sounds.PlaySound(SoundsManager.sounds.boost);
		sounds.PlayAlarm();
		sounds.StopMotor();
		sounds.StopMarcha();
		// Loops are marked "(loop)" and the alarm is not, and stops log in call order.
		Assert.Equal(new[] { "Sound: motor (loop)", "Sound: marchatras (loop)", "Sound: boost", "Sound: alarm",
			"Sound stopped: motor", "Sound stopped: marchatras" }, Log.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
	}

	[Fact]
	public void AFailedAdLoadIsLoggedAndNothingIsShown()
	{
		var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
		// Each of the three requests fails to load and logs its own failure, so exactly three
		// failure lines appear and no ad is shown.
		ads.ShowInterstitial();
		ads.ShowInterstitialFacebook();
		ads.ShowRewardBasedVideo(AdsManager.rewardType.skip, false);
		Assert.Contains("Ad failed to load: InterstitialAd has no ad unit id", Log);
		Assert.Equal(3, Log.Split("Ad failed to load").Length - 1);
		Assert.DoesNotContain("Ad shown", Log);
	}
}
