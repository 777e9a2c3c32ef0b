// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): objects,
// components and their life cycle, plain sphere physics, input, time, audio and UI state, run one
// frame at a time by Engine.Step. Nothing is rendered and no sound comes out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool isDestroyed, kept;

		// False when null or destroyed, as Unity's objects are.
		public static implicit operator bool(Object o) => o != null && !o.isDestroyed;

		// Keeps the object through scene loads.
		public static void DontDestroyOnLoad(Object target) => target.kept = true;

		public static void Destroy(Object obj, float t = 0f)
		{
			Engine.destroys.Add((obj, Time.time + t));
		}

		// Copies the object with its children and the public fields of their components; references
		// into the original point into the copy.
		public static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<object, object>();
			var copy = Copy(original, null, map);
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform))
					foreach (var field in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
						field.SetValue(pair.Value, Remap(field.GetValue(c), map));
			copy.Wake();
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
			go.transform.Attach(parent);
			go.transform.position = original.transform.position;
			go.transform.rotation = original.transform.rotation;
			go.transform.localScale = original.transform.localScale;
			map[original] = go;
			map[original.transform] = go.transform;
			foreach (var c in original.components)
				if (!(c is Transform))
					map[c] = go.Add(c.GetType());
			foreach (var child in original.transform.children)
				Copy(child.gameObject, go.transform, map);
			return go;
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value is Object[] array)
			{
				var copy = (Object[])array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy[i] = (Object)Remap(array[i], map);
				return copy;
			}
			return value != null && map.TryGetValue(value, out var mapped) ? mapped : value;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf { get; internal set; } = true;
		public readonly Transform transform;
		internal readonly List<Component> components = new();

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = (Transform)Add(typeof(Transform));
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		internal Component Add(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			var c = (T)Add(typeof(T));
			Wake();
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public void SetActive(bool value)
		{
			activeSelf = value;
			Wake();
		}

		// Runs Awake, once, on the components of this object and its children once they are active.
		internal void Wake()
		{
			if (!activeInHierarchy)
				return;
			foreach (var c in components.ToArray())
				if (!c.awoken)
				{
					c.awoken = true;
					c.Send("Awake");
				}
			foreach (var child in transform.children.ToArray())
				child.gameObject.Wake();
		}

		internal void SendAll(string message, object arg)
		{
			foreach (var c in components.OfType<MonoBehaviour>().ToArray())
				c.Send(message, arg);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		internal bool awoken, started;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		// This object's first, then those of its active children, depth first.
		public T[] GetComponentsInChildren<T>()
		{
			var found = gameObject.components.OfType<T>().ToList();
			foreach (var child in transform.children)
				if (child.gameObject.activeSelf)
					found.AddRange(child.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		// Calls the method of that name, public or private, that takes just these arguments, as Unity
		// sends its messages and invokes.
		internal object Send(string message, params object[] args) =>
			GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length)
				?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal readonly List<Transform> children = new();
		Transform _parent;

		// Setting it keeps the world pose.
		public Transform parent
		{
			get => _parent;
			set
			{
				var p = position;
				var r = rotation;
				Attach(value);
				position = p;
				rotation = r;
			}
		}

		internal void Attach(Transform value)
		{
			_parent?.children.Remove(this);
			_parent = value;
			value?.children.Add(this);
		}

		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
			set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
		}

		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 forward => rotation * Vector3.forward;

		public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
		public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
		public void Translate(Vector3 translation) => position = position + rotation * translation;
	}

	public class MonoBehaviour : Component
	{
		public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
		public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => i.owner == this && i.method == methodName);
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Plain physics: no gravity and no forces; MovePosition moves the body at once.
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;

		public void MovePosition(Vector3 position) => transform.position = position;
	}

	// A sphere of the given radius around its object's position.
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public float radius = 0.5f;
	}

	public class WheelCollider : Collider
	{
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public class Material
	{
		readonly Dictionary<string, Vector2> offsets = new();

		public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
		public Vector2 GetTextureOffset(string name) => offsets.GetValueOrDefault(name);
	}

	public class MeshRenderer : Component
	{
		Material _material;

		// This renderer's own material.
		public Material material => _material ??= new Material();
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	// Plays nothing: each sound started or stopped is written to the console.
	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			Debug.Log("Sound: " + clip.name + (loop ? " (loop)" : ""));
		}

		public void Stop()
		{
			if (isPlaying)
				Debug.Log("Sound stopped: " + clip.name);
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Debug.Log("Sound: " + clip.name);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, int> ints = new();

		public static int GetInt(string key, int defaultValue = 0) => ints.GetValueOrDefault(key, defaultValue);
		public static void SetInt(string key, int value) => ints[key] = value;
	}

	public enum KeyCode { A, C, D, S, W, Escape }

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new(), up = new();

		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);

		// Press and Release hold for the next frame that Engine.Step runs.
		public static void Press(KeyCode key) => down.Add(key);
		public static void Release(KeyCode key) => up.Add(key);

		internal static void Clear()
		{
			down.Clear();
			up.Clear();
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float fixedDeltaTime => 0.02f;
	}

	// The host's loop: Engine.Step runs one frame of 0.02 seconds.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new();
		internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new();
		internal static readonly List<(MonoBehaviour owner, IEnumerator routine, float time)> routines = new();
		internal static readonly List<(Object obj, float time)> destroys = new();
		internal static event Action tick;
		static HashSet<(Collider, Collider)> contacts = new();
		static float fixedTime;

		// One frame of frameTime seconds: Start where due, then FixedUpdate for each 0.02 seconds due,
		// the contacts, Update, coroutines, invokes, tweens and LateUpdate; then the destroys that are
		// due and a scene load that was asked for.
		public static void Step(float frameTime = 0.02f)
		{
			Time.time += Time.deltaTime = frameTime;
			for (; Due(fixedTime + Time.fixedDeltaTime); fixedTime += Time.fixedDeltaTime)
				Send("FixedUpdate");
			Contacts();
			Send("Update");
			foreach (var r in routines.ToArray())
				if (Due(r.time) && routines.Remove(r) && !r.owner.isDestroyed)
					Run(r.owner, r.routine);
			foreach (var i in invokes.ToArray())
				if (Due(i.time) && invokes.Remove(i) && !i.owner.isDestroyed)
					i.owner.Send(i.method);
			tick?.Invoke();
			Send("LateUpdate");
			Input.Clear();
			foreach (var d in destroys.ToArray())
				if (Due(d.time) && destroys.Remove(d))
					DestroyNow(d.obj);
			if (SceneManager.requested != null)
			{
				foreach (var go in objects.ToArray())
					if (!go.kept)
						DestroyNow(go);
				SceneManager.loadedScene = SceneManager.requested;
				SceneManager.requested = null;
			}
		}

		// An empty scene, as at a new run.
		public static void Reset()
		{
			foreach (var go in objects.ToArray())
				DestroyNow(go);
			invokes.Clear();
			routines.Clear();
			destroys.Clear();
			contacts.Clear();
			PlayerPrefs.ints.Clear();
			SceneManager.loadedScene = SceneManager.requested = null;
			Time.time = fixedTime = 0;
		}

		// Half a millisecond of slack keeps float sums of 0.02 from missing a due time.
		static bool Due(float time) => Time.time >= time - 0.0005f;

		static IEnumerable<MonoBehaviour> Live() => objects.ToArray().Where(go => go.activeInHierarchy)
			.SelectMany(go => go.components.OfType<MonoBehaviour>().ToArray()).Where(c => !c.isDestroyed && c.gameObject.activeInHierarchy);

		static void Send(string message)
		{
			foreach (var c in Live())
				if (!c.started)
				{
					c.started = true;
					if (c.Send("Start") is IEnumerator routine)
						Run(c, routine);
				}
			foreach (var c in Live())
				if (c.started)
					c.Send(message);
		}

		static void Run(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime)));
		}

		// A body's colliders against the enabled colliders of other active objects: a new contact
		// sends OnTriggerEnter, or OnCollisionEnter, to both objects once, until they part.
		static void Contacts()
		{
			var colliders = objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled).ToList();
			var touching = new HashSet<(Collider, Collider)>();
			foreach (var a in colliders.Where(c => c.GetComponent<Rigidbody>() != null))
				foreach (var b in colliders)
					if (b.gameObject != a.gameObject && !touching.Contains((b, a))
						&& Vector3.Distance(a.transform.position, b.transform.position) <= a.radius + b.radius)
						touching.Add((a, b));
			foreach (var (a, b) in touching)
				if (!contacts.Contains((a, b)) && !contacts.Contains((b, a)) && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
				{
					if (a.isTrigger || b.isTrigger)
					{
						a.gameObject.SendAll("OnTriggerEnter", b);
						b.gameObject.SendAll("OnTriggerEnter", a);
					}
					else
					{
						a.gameObject.SendAll("OnCollisionEnter", new Collision { gameObject = b.gameObject });
						b.gameObject.SendAll("OnCollisionEnter", new Collision { gameObject = a.gameObject });
					}
				}
			contacts = touching;
		}

		static void DestroyNow(Object obj)
		{
			if (!(obj is GameObject go) || go.isDestroyed)
				return;
			foreach (var child in go.transform.children.ToArray())
				DestroyNow(child.gameObject);
			go.isDestroyed = true;
			foreach (var c in go.components)
			{
				c.isDestroyed = true;
				if (c.awoken)
					c.Send("OnDestroy");
			}
			go.transform.Attach(null);
			objects.Remove(go);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	// Scenes are not built: at the end of the frame every object is destroyed and the scene asked
	// for is kept in loadedScene, by name or build index.
	public static class SceneManager
	{
		public static string loadedScene { get; internal set; }
		internal static string requested;

		public static void LoadScene(string sceneName) => requested = sceneName;
		public static void LoadScene(int sceneBuildIndex) => requested = sceneBuildIndex.ToString();
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public Sprite sprite;
		public Color color = new(1, 1, 1, 1);
	}

	public class Text : Component
	{
		public string text;
	}

	public class Button : Component
	{
		public bool interactable = true;
	}
}

namespace UnityEngine.Events
{
}
