// The console host: plays the Unity engine's part for the scripts in src/. It builds each level's
// scene in code as its scene file would hold it, runs the frames and passes on typed taps and keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BRIDAVEX;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the one loaded scene and the references that scripts and tests read. Load replaces them
/// all, and Command is the single entry shared by the console loop and the tests.
/// </summary>
public static class Host {
	public static int level;
	public static GameObject root;                   // every object of the loaded scene is below it
	public static MenuScript menu;                   // level 0's script
	public static GameControllerScript game;         // level 2's script
	static readonly List<GameObject> panels = new List<GameObject>();   // the panels and dialogs that the state lists
	/// <summary>
	/// Objects already sent OnEnable and Start. One activated later is started by the next
	/// StartNew, and Load clears the set so a rebuilt scene starts afresh.
	/// </summary>
	static readonly HashSet<GameObject> started = new HashSet<GameObject>();

	public static void Main() {
		Load(0);
		Console.WriteLine(State());
		// Stops at end of input or once a script calls Application.Quit. The flag is checked
		// before ReadLine, so no line is read after a quit.
		for (string line; !Application.quitting && (line = Console.ReadLine()) != null; ) {
			Console.WriteLine(Command(line));
		}
		PlayerPrefs.Save();   // as the engine does when the game ends
	}

	public static string Command(string line) {
		// Empty entries are dropped, so repeated spaces don't shift the words. The second word is
		// parsed with the invariant culture, so "0.5" reads the same under any locale.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0] : "";
		string name = words.Length > 1 ? words[1] : "";
		float number;
		bool numeric = float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		// The numeric commands refuse a missing or non-numeric argument, so plain "run" answers
		// "run takes a number".
		if (command is "tilt" or "wheel" or "run" or "load" && !numeric) {
			return command + " takes a number";
		}
		switch (command) {
		case "click":
			// Takes the first active component, parents first, whose own type declares a public
			// instance method of that name; DeclaredOnly skips inherited ones. SendMessage then
			// calls it on every component of that object that has the method.
			MonoBehaviour script = Objects().SelectMany(o => o.components).OfType<MonoBehaviour>().FirstOrDefault(
				c => c.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) != null);
			if (script == null) return "no button calls " + name;
			script.gameObject.SendMessage(name);
			break;
		case "toggle":
			FieldInfo field = typeof(MenuScript).GetField(name);
			// The menu exists only in level 0, so toggles are refused elsewhere. Setting isOn runs
			// no frame.
			if (!menu || field == null || field.FieldType != typeof(Toggle)) return "no toggle " + name;
			if (words.Length < 3 || words[2] is not ("on" or "off")) return "toggle NAME on|off";
			((Toggle)field.GetValue(menu)).isOn = words[2] == "on";
			break;
		case "key":
			if (!Enum.IsDefined(typeof(KeyCode), name)) return "no key " + name;
			// The key is held for exactly one frame and then released, so GetKeyDown and GetKey
			// see it once.
			Input.keys.Add(Enum.Parse<KeyCode>(name));
			Frame();
			Input.keys.Clear();
			break;
		case "tilt":
			// Tilt and wheel only set a value that stays until changed. No frame runs.
			Input.acceleration.x = number;
			break;
		case "wheel":
			GlobalVariable.angle = number;
			break;
		case "run":
			// Seconds become 0.02 s frames, rounded: run 3 gives 150 frames and run 0.1 gives 5. A
			// negative number runs none.
			for (int i = 0; i < Math.Round(number / 0.02f); i++) Frame();
			break;
		case "hit":
			if (!game) return "no car is driven here";
			// Sends an empty Collision to the driven car, then runs one frame so the result shows
			// in the state.
			game.cars[game.carIndex].SendMessage("OnCollisionEnter", new Collision());
			Frame();
			break;
		case "load":
			// Only 0, 1 and 2 match exactly, so 1.5 is refused. The load itself happens below,
			// like a script's request.
			if (number is not (0 or 1 or 2)) return "no level " + name;
			Application.LoadLevel((int)number);
			break;
		default:
			return "unknown command: click NAME, toggle NAME on|off, key NAME, tilt X, wheel DEG, run SECONDS, hit, load N";
		}
		// LoadLevel only records the index, so the scene is replaced here, after the command's
		// calls have finished, not during a SendMessage.
		if (Application.levelToLoad != null) Load(Application.levelToLoad.Value);
		return State();
	}

	// Builds the level's scene afresh and starts its scripts.
	public static void Load(int index) {
		Application.levelToLoad = null;
		level = index;
		// The old root is simply dropped. Objects walks only the new root, so none of the old
		// scene gets frames again.
		root = new GameObject("level " + index);
		menu = null;
		game = null;
		panels.Clear();
		started.Clear();
		if (index == 0) {
			menu = Add("menu", root).AddComponent<MenuScript>();
			menu.menuObj = Panel("menuPanel", root, true);
			menu.exitObj = Panel("exitPanel", root, false);
			menu.settingObj = Panel("settingsPanel", root, false);
			foreach (string toggle in new[] { "soundOn", "soundOff", "accel", "steer", "btns" }) {
				// The toggles are set by field name, so each name must be a public MenuScript
				// field. They sit under the hidden settings panel.
				typeof(MenuScript).GetField(toggle).SetValue(menu, Add(toggle, menu.settingObj).AddComponent<Toggle>());
			}
		}
		if (index == 2) {
			game = Add("gameController", root).AddComponent<GameControllerScript>();
			game.skyboxs = new[] { new Material { name = "night" }, new Material { name = "day" }, new Material { name = "dusk" } };
			game.light = Add("light", root).AddComponent<Light>();
			game.failedDialog = Panel("failedDialog", root, false);
			game.pauseDialog = Panel("pauseDialog", root, false);
			game.menuDialog = Panel("menuDialog", root, true);
			game.speedText = Add("speed", root).AddComponent<Text>();
			game.cashText = Add("cash", root).AddComponent<Text>();
			game.timeText = Add("time", root).AddComponent<Text>();
			// Both cars start inactive, each with its own hidden control panels. The headlight is
			// added after the camera, so it is the car's last child. The speed and gear texts hang
			// under root, so they stay active while a car is hidden.
			game.cars = new GameObject[2];
			for (int i = 0; i < game.cars.Length; i++) {
				GameObject car = game.cars[i] = Add("car" + i, root, false);
				car.AddComponent<VehicleController>();
				VehicleStandardInput input = car.AddComponent<VehicleStandardInput>();
				car.AddComponent<LevelFailedScript>();
				input.control = game;
				input.target = car.GetComponent<VehicleController>();
				input.accelrometer = Panel("tiltPanel", car, false);
				input.simple = Panel("buttonsPanel", car, false);
				input.steer = Panel("wheelPanel", car, false);
				Add("nightLamp", Add("camera", car), false);
				Add("headlight", car, false);
				input.speedText = Add("kmh", root).AddComponent<Text>();
				input.gearText = Add("gear", root).AddComponent<Text>();
			}
		}
		// Runs only after the whole scene is wired, so every Start sees its fields set.
		StartNew();
	}

	// One frame of 0.02 s of game time.
	public static void Frame() {
		// A timeScale of 0 gives a deltaTime of 0 and skips FixedUpdate. Update still runs, so a
		// paused game still answers keys and buttons.
		Time.deltaTime = 0.02f * Time.timeScale;
		// Objects activated by the last command or frame get OnEnable and Start before their first
		// update.
		StartNew();
		if (Time.timeScale > 0) Send("FixedUpdate");
		Send("Update");
	}

	public static string State() {
		// Lists the panels active in the hierarchy, in creation order. A panel under a hidden car
		// is left out.
		string state = "level " + level + " | shown: " + string.Join(" ", panels.Where(p => p.activeInHierarchy).Select(p => p.name));
		if (level == 1) state += " | level 1's scene is not part of this code: type load 2 to drive";
		if (game) {
			// Shows the x and z position and the heading in degrees of the car the controller
			// drives.
			GameObject car = game.cars[game.carIndex];
			VehicleStandardInput input = car.GetComponent<VehicleStandardInput>();
			state += string.Format(CultureInfo.InvariantCulture, "\n  time {0} cash {1} speed {2} | {3} gear {4} | car at ({5:0.0}, {6:0.0}) heading {7:0}",
				game.timeText.text, game.cashText.text, game.speedText.text, input.speedText.text, input.gearText.text,
				car.transform.position.x, car.transform.position.z, car.transform.eulerAngles.y);
		}
		// Reads the in-memory prefs, so unsaved changes show. The defaults appear when a key was
		// never set.
		return state + "\n  saved Cash " + PlayerPrefs.GetInt("Cash", 0) + " Control " + PlayerPrefs.GetInt("Control", 1) + " Sound " + PlayerPrefs.GetString("Sound", "True");
	}

	// OnEnable and Start, once, for each object that is active and not yet started.
	static void StartNew() {
		// started.Add both filters and marks each object. The loop repeats because a Start may
		// activate more objects, and it ends when a pass finds none new. Within a pass, all
		// OnEnable calls come before any Start.
		for (List<GameObject> fresh; (fresh = Objects().Where(started.Add).ToList()).Count > 0; ) {
			fresh.ForEach(o => o.SendMessage("OnEnable"));
			fresh.ForEach(o => o.SendMessage("Start"));
		}
	}

	static void Send(string message) {
		// Snapshots the active objects before sending, and checks each one again because an
		// earlier handler may deactivate it. Objects activated during the pass wait for the next
		// frame.
		foreach (GameObject o in Objects().ToList()) {
			if (o.activeInHierarchy) o.SendMessage(message);
		}
	}

	// The scene's active objects, parents first.
	static IEnumerable<GameObject> Objects() { return Below(root.transform).Where(o => o.activeInHierarchy); }

	/// <summary>
	/// A lazy depth-first walk that yields the parent before its children, in the order they were
	/// attached. Children of inactive objects are still walked and then filtered by the caller.
	/// </summary>
	static IEnumerable<GameObject> Below(Transform parent) {
		yield return parent.gameObject;
		for (int i = 0; i < parent.childCount; i++) {
			foreach (GameObject o in Below(parent.GetChild(i))) yield return o;
		}
	}

	static GameObject Add(string name, GameObject parent, bool active = true) {
		GameObject o = new GameObject(name);
		o.transform.parent = parent.transform;
		o.SetActive(active);
		return o;
	}

	static GameObject Panel(string name, GameObject parent, bool shown) {
		GameObject panel = Add(name, parent, shown);
		panels.Add(panel);
		return panel;
	}
}
