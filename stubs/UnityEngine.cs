// Stand-in for the Unity engine, which can't be had outside Unity: only the members that src/, the
// example and the tests call. It draws, simulates and plays nothing; the host (example/) runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;

		// As in the engine, `if (obj)` is false for a missing object.
		public static implicit operator bool(Object o) { return o != null; }
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class MonoBehaviour : Component { }

	public class GameObject : Object {
		public readonly List<Component> components = new List<Component>();
		public readonly Transform transform;
		bool active = true;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		// Calls the method of that name, public or not, on each component that has one.
		public void SendMessage(string methodName, object value = null) {
			foreach (Component component in components.ToArray()) {
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (method != null) {
					method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
				}
			}
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform>();
		public Vector3 position;
		public Vector3 eulerAngles;

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public void Rotate(float x, float y, float z) {
			eulerAngles = new Vector3((eulerAngles.x + x + 360) % 360, (eulerAngles.y + y + 360) % 360, (eulerAngles.z + z + 360) % 360);
		}

		// Moves in the object's own space: z is forward along its heading (the y angle).
		public void Translate(float x, float y, float z) {
			float a = eulerAngles.y * MathF.PI / 180;
			position = new Vector3(position.x + x * MathF.Cos(a) + z * MathF.Sin(a), position.y + y, position.z - x * MathF.Sin(a) + z * MathF.Cos(a));
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public class Material : Object { }

	public class Light : Component {
		public float intensity = 1;
	}

	public class Collision { }

	public static class RenderSettings {
		public static Material skybox;
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	// Set by the host each frame.
	public static class Time {
		public static float deltaTime = 0.02f;
		public static float timeScale = 1;
	}

	public static class Random {
		static readonly System.Random random = new System.Random();

		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Mathf {
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }

		public static float Clamp01(float value) { return Clamp(value, 0, 1); }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public enum KeyCode { Return, Escape, LeftControl, RightControl }

	// The state of the keys and the accelerometer, set by the host or a test.
	public static class Input {
		public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();   // the keys down this frame
		public static Vector3 acceleration;

		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }

		// A phone has no joystick or keyboard axes.
		public static float GetAxis(string axisName) { return 0; }
	}

	// Kept in memory; Save() writes them to PlayerPrefs.txt beside the program, which the next start reads back.
	public static class PlayerPrefs {
		static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static readonly Dictionary<string, string> prefs = File.Exists(file)
			? File.ReadAllLines(file).Select(line => line.Split('\t', 2)).ToDictionary(pair => pair[0], pair => pair[1])
			: new Dictionary<string, string>();

		public static int GetInt(string key, int defaultValue) {
			string value;
			int number;
			return prefs.TryGetValue(key, out value) && int.TryParse(value, out number) ? number : defaultValue;
		}

		public static void SetInt(string key, int value) { prefs[key] = value.ToString(); }

		public static string GetString(string key, string defaultValue) {
			string value;
			return prefs.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value) { prefs[key] = value; }

		public static void Save() { File.WriteAllLines(file, prefs.Select(pair => pair.Key + "\t" + pair.Value)); }

		public static void DeleteAll() { prefs.Clear(); }
	}

	// Scene loads and quitting are carried out by the host once the script's call is done.
	public static class Application {
		public static int? levelToLoad;
		public static bool quitting;

		public static void LoadLevel(int index) { levelToLoad = index; }

		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

		public static void Quit() { quitting = true; }
	}
}

namespace UnityEngine.UI {

	public class Text : Component {
		public string text;
	}

	public class Toggle : Component {
		public bool isOn;
	}
}
