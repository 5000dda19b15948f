// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement), which can't be had
// here: only the members the game's scripts call, and Engine, the host's side, which builds the scenes and steps
// their frames. The device's part (sound, store pages, quitting) is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The loaded scene and its frames. The host names the scenes by build index, builds a scene's objects by its
	/// name, and steps the frames.
	/// </summary>
	public static class Engine
	{
		public static string[] scenes = { };
		public static Action<string> build;
		public static string scene;
		public static bool quit;
		public static List<GameObject> objects = new List<GameObject>();
		static string next;
		static List<Coroutine> routines = new List<Coroutine>();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

		/// <summary>The scene is replaced at the next frame.</summary>
		public static void Load(string name) { next = name; }

		/// <summary>The key is down in the next frame only.</summary>
		public static void Press(KeyCode key) { pressed.Add(key); }

		/// <summary>Start for each new script, then Update, the coroutines and LateUpdate.</summary>
		public static void Frame(float seconds)
		{
			if (next != null)
			{
				scene = next;
				next = null;
				objects = new List<GameObject>();
				routines.Clear();
				RenderSettings.skybox = null;
				build(scene);
			}
			down = pressed;
			pressed = new HashSet<KeyCode>();
			Time.deltaTime = seconds * Time.timeScale;
			var scripts = Object.FindObjectsOfType<MonoBehaviour>().Where(s => s.gameObject.activeInHierarchy).ToList();
			foreach (var script in scripts.Where(s => !s.started))
			{
				script.started = true;
				Call(script, "Start");
			}
			scripts.ForEach(s => Call(s, "Update"));
			foreach (var routine in routines.ToList())
			{
				if ((routine.wait -= Time.deltaTime) <= 0) Step(routine);
			}
			scripts.ForEach(s => Call(s, "LateUpdate"));
		}

		static void Call(MonoBehaviour script, string method)
		{
			script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(script, null);
		}

		/// <summary>Runs the coroutine to its next yield; WaitForSeconds waits that much game time, anything else a frame.</summary>
		internal static Coroutine Step(Coroutine routine)
		{
			routines.Remove(routine);
			if (routine.body.MoveNext())
			{
				routine.wait = (routine.body.Current as WaitForSeconds)?.seconds ?? 0;
				routines.Add(routine);
			}
			return routine;
		}
	}

	public class Coroutine
	{
		internal IEnumerator body;
		internal float wait;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class HideInInspector : Attribute { }

	public class Object
	{
		public string name;

		/// <summary>Every component of type T on the loaded scene's objects.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.objects.SelectMany(o => o.components).OfType<T>().ToArray();
		}
	}

	/// <summary>An object of the scene being built or loaded.</summary>
	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Step(new Coroutine { body = routine }); }
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		public Transform parent;
		List<Transform> children = new List<Transform>();

		public void SetParent(Transform parent)
		{
			this.parent = parent;
			parent.children.Add(this);
		}

		public Transform GetChild(int index) { return children[index]; }
	}

	public record struct Vector3(float x, float y, float z);

	public record struct Quaternion(float x, float y, float z, float w);

	public class Material : Object { }

	public class Sprite : Object { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public bool mute;
		public void PlayOneShot(AudioClip clip) { if (!mute) Console.WriteLine("[sound] " + clip.name); }
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime;
	}

	public static class Screen { public static int sleepTimeout; }

	public static class SleepTimeout { public const int NeverSleep = -1; }

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue) { return ints.TryGetValue(key, out int value) ? value : defaultValue; }
		public static void SetInt(string key, int value) { ints[key] = value; }
		public static void DeleteAll() { ints.Clear(); }
	}

	public static class RenderSettings { public static Material skybox; }

	public static class Random
	{
		static System.Random random = new System.Random();
		/// <summary>The max is excluded.</summary>
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Mathf { public static int FloorToInt(float f) { return (int)Math.Floor(f); } }

	public enum KeyCode { Escape }

	public static class Input { public static bool GetKeyDown(KeyCode key) { return Engine.down.Contains(key); } }

	public static class Application
	{
		public static int loadedLevel => Array.IndexOf(Engine.scenes, Engine.scene);
		public static void LoadLevel(int index) { Engine.Load(Engine.scenes[index]); }
		public static void OpenURL(string url) { Console.WriteLine("[device] opens " + url); }

		/// <summary>Ends the host's run, not the process.</summary>
		public static void Quit()
		{
			Console.WriteLine("[device] quits");
			Engine.quit = true;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { public static void LoadScene(string sceneName) { Engine.Load(sceneName); } }
}

namespace UnityEngine.UI
{
	public class Text : Behaviour { public string text = ""; }

	public class Image : Behaviour { public Sprite sprite; }

	/// <summary>Keeps its value between 0 and maxValue.</summary>
	public class Slider : Behaviour
	{
		float current;
		public float maxValue = 1;
		public float value { get => current; set => current = Math.Clamp(value, 0, maxValue); }
	}
}
