/*
 * Builds the Level0 scene in code under one root that stays inactive while the sound and ad
 * managers, level controller, camera, UI, two trucks, wreck prefabs, obstacles, triggers and a
 * pedestrian are added and their fields filled in. Only at the end is the root activated, so every
 * Awake sees the finished fields. Truck, Wreck, Obstacle and Trigger each build one kind of part,
 * all through Child, which places objects relative to their parent.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level0 as its scene would hold it, built in code: Unity's scenes are not written here.
/// </summary>
public static class Level0
{
	/// <summary>
	/// Builds the level inactive, sets the fields as the Inspector would, then activates it.
	/// </summary>
	public static GameObject Build()
	{
		// Kept inactive so no Awake runs before its fields are set; AdsManager's Awake, for
		// example, creates its ads from the ids assigned below.
		var root = Hidden(new GameObject("Level0"));

		var sounds = Add<SoundsManager>(root, "SoundsManager");
		// The order must follow the sounds enum, as PlaySound indexes clips by the enum's value:
		// motor is 1, so clips[1] must be the motor clip.
		sounds.clips = new[] { Clip("arranque"), Clip("motor"), Clip("bocina"), Clip("marchatras"), Clip("boost") };
		sounds.alarm = Clip("alarm");
		var ads = Add<AdsManager>(root, "AdsManager");
		ads.rewardedVideoId = "rewarded-video";
		ads.interstitialId = "admob-interstitial";
		ads.interstitialFacebookId = "facebook-interstitial";

		var level = Add<LevelController>(root, "LevelController");
		// CameraController fixes its offset from the target at Start, so this position sets how
		// far behind and above the target it follows.
		level.camera = Add<CameraController>(root, "Main Camera", new Vector3(0, 5, -10));
		level.scoreText = Add<Text>(root, "Score");
		level.counterText = Add<Text>(root, "Counter");
		level.destroyImg = Add<Image>(root, "DestroyImage");
		level.FadeImage = Add<Image>(root, "FadeImage");
		// Program treats this image becoming active as the win.
		var complete = Hidden(Child(root, "CompleteImage"));
		level.completeImg = Transparent(complete.AddComponent<Image>());
		Transparent(Add<Image>(complete, "Stars"));
		Transparent(Add<Image>(complete, "Title"));
		level.continuePanel = Hidden(Child(root, "ContinuePanel"));

		// A single boost button and switcher image are shared by both trucks.
		var boostButton = Add<Button>(root, "BoostButton");
		var switcher = Add<Image>(root, "Switcher");
		// Program picks the truck by the stored "Balloon" index, which is 0, so Truck0, when
		// nothing is stored.
		level.MonsterTrucks = new[] { Truck(root, "Truck0", boostButton, switcher), Truck(root, "Truck1", boostButton, switcher) };
		level.coche1 = Wreck(root, "coche1");
		level.coche2 = Wreck(root, "coche2");
		level.coche3 = Wreck(root, "coche3");
		level.coche4 = Wreck(root, "coche4");
		level.taxi = Wreck(root, "taxi");

		// All on x = 0 in the trucks' path. With radius 1 on both truck and obstacle, contact
		// starts when centres are 2 apart, so a truck at the origin first touches the z = 10
		// obstacle at z = 8.
		Obstacle(root, LevelController.items.coche1, 10);
		Obstacle(root, LevelController.items.taxi, 18);
		Obstacle(root, LevelController.items.coche2, 26);
		Obstacle(root, LevelController.items.coche1, 34);
		// The boost pickup lies at x = -10, off the straight line to the goal at z = 90.
		Trigger(root, "Boost", new Vector3(-10, 0, 40)).AddComponent<BoostItem>();
		Trigger(root, "Goal", new Vector3(0, 0, 90));

		var pedestrian = Add<Character>(root, "Pedestrian", new Vector3(8, 0, 0));
		pedestrian.speed = 2;
		// The waypoints lie at the pedestrian's start and 10 units further along z.
		pedestrian.waypoints = new[] { Child(root, "Waypoint0", new Vector3(8, 0, 0)).transform, Child(root, "Waypoint1", new Vector3(8, 0, 10)).transform };

		// One activation wakes the whole tree.
		root.SetActive(true);
		return root;
	}

	/// <summary>
	/// Creates an inactive truck with a body, a sphere collider of radius 1 and a CarMovement whose
	/// limits, centre of mass, wheels, cameras and boost UI are filled in here.
	/// </summary>
	static GameObject Truck(GameObject root, string name, Button boostButton, Image switcher)
	{
		var truck = Hidden(Child(root, name));
		truck.AddComponent<Rigidbody>();
		truck.AddComponent<Collider>().radius = 1;
		var car = truck.AddComponent<CarMovement>();
		car.MaxSpeed = 15;
		car.MinSpeed = -5;
		car.ChangeSpeedRate = 2;
		car.MaxRotSpeed = 100;
		car.CoM = Child(truck, "CoM", new Vector3(0, -0.5f, 0));
		car.Wheels = new[] { Child(truck, "WheelFL", new Vector3(-1, 0, 1)), Child(truck, "WheelFR", new Vector3(1, 0, 1)) };
		// The front wheel objects are reused, so they appear in both Wheels and AllWheels.
		car.AllWheels = new[] { car.Wheels[0], car.Wheels[1], Child(truck, "WheelRL", new Vector3(-1, 0, -1)), Child(truck, "WheelRR", new Vector3(1, 0, -1)) };
		// Only Camera0 is left active.
		car.Cameras = new[] { Child(truck, "Camera0", new Vector3(0, 3, -8)), Hidden(Child(truck, "Camera1", new Vector3(0, 2, 1))), Hidden(Child(truck, "Camera2", new Vector3(0, 10, 0))) };
		car.boostButton = boostButton;
		car.boostParticle = Hidden(Child(truck, "BoostParticle"));
		car.switcher = switcher;
		car.throttleSprite = new Sprite { name = "throttle" };
		car.brakeSprite = new Sprite { name = "brake" };
		return truck;
	}

	/// <summary>
	/// The prefab of a wreck: two pieces, each with its particles.
	/// </summary>
	static GameObject Wreck(GameObject root, string name)
	{
		var wreck = Hidden(Child(root, name + " wreck"));
		for (int i = 0; i < 2; i++)
		{
			var piece = Add<Trozo>(wreck, "Trozo");
			piece.particles = new[] { Hidden(Child(piece.gameObject, "Particles")) };
		}
		return wreck;
	}

	/// <summary>
	/// The obstacle is named after its item type, stores that type and gets the horn sound.
	/// </summary>
	static void Obstacle(GameObject root, LevelController.items type, float z)
	{
		var obstacle = Child(root, type.ToString(), new Vector3(0, 0, z));
		obstacle.AddComponent<Collider>().radius = 1;
		var destructible = obstacle.AddComponent<DestructibleObject>();
		destructible.itemType = type;
		destructible.sound = SoundsManager.sounds.bocina;
		obstacle.AddComponent<ObstacleCollider>();
	}

	/// <summary>
	/// Name and tag are the same string, and the trigger flag makes a contact send OnTriggerEnter
	/// rather than OnCollisionEnter.
	/// </summary>
	public static GameObject Trigger(GameObject root, string tag, Vector3 position)
	{
		var trigger = Child(root, tag, position);
		trigger.tag = tag;
		trigger.AddComponent<Collider>().isTrigger = true;
		return trigger;
	}

	static GameObject Child(GameObject parent, string name, Vector3 position = default)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		// Set after the parent, so the position is local: CoM at (0, -0.5, 0) sits half a unit
		// below its truck.
		go.transform.localPosition = position;
		return go;
	}

	static T Add<T>(GameObject parent, string name, Vector3 position = default) where T : Component =>
		Child(parent, name, position).AddComponent<T>();

	static GameObject Hidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	static Image Transparent(Image image)
	{
		image.color = new Color(1, 1, 1, 0);
		return image;
	}

	static AudioClip Clip(string name) => new AudioClip { name = name };
}
