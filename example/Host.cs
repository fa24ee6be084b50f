// The start: a short host that does the engine's part for the game's scripts. It builds the "menu" and "game" scenes
// in code, as the scene files would hold them, loads "menu" and passes the commands on standard input to them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Runs the game's scripts from a console. Main points saved files at the working directory,
/// registers the two scene builders, loads the menu and passes each line of standard input to Run
/// until input ends. The builders create each scene's objects, components and button listeners
/// through small helpers that parent objects and size rects; Application.LoadLevel, not the
/// builders, sends Awake and Start afterwards. Run turns a command into a load, a frame, a message,
/// a click or a printed tree, and reaches objects by the slash paths that Find resolves and show
/// prints back. The tests call Register, Find, Click and Run in the same way.
/// </summary>
public static class Host {

	public static void Main () {
		// Files the scripts save, such as the calendar file the tests read, land in the directory
		// the host was started from.
		Application.persistentDataPath = Directory.GetCurrentDirectory ();
		Register ();
		Application.LoadLevel ("menu");
		string line;
		while ((line = Console.ReadLine ()) != null) Run (line);
	}

	/// <summary>
	/// Registers the two scenes with Application.LoadLevel.
	/// </summary>
	public static void Register () {
		// Assigning by key instead of calling Add lets Register run again, as each test does,
		// without a duplicate-key error.
		Application.scenes ["menu"] = buildMenu;
		Application.scenes ["game"] = buildGame;
	}

	/// <summary>
	/// Each behaviour added here lands in Application.created, so LoadLevel sends Awake and then
	/// Start to them in creation order, once the whole scene exists.
	/// </summary>
	static void buildMenu () {
		camera ();
		add ("Tune", null, typeof (TuneScript));
		var menu = add ("Menu", null, typeof (RectTransform), typeof (Image), typeof (Button), typeof (menuScript));
		menu.GetComponent<Button> ().onClick.AddListener (menu.GetComponent<menuScript> ().StartGame);
		var play = add ("Play", null, typeof (RectTransform), typeof (Image), typeof (Button), typeof (playScript));
		play.GetComponent<Button> ().onClick.AddListener (play.GetComponent<playScript> ().OnClick);
	}

	/// <summary>
	/// Children are added under parents that already exist, and the behaviours' fields are filled
	/// in here, before LoadLevel sends Awake.
	/// </summary>
	static void buildGame () {
		camera ();
		var game = add ("Game", null, typeof (GameScript));
		var prompt = add ("Prompt", game.transform, typeof (RectTransform), typeof (Text));
		// The prompt starts hidden; while it is shown the calendar ignores its controls, as the
		// tests check.
		prompt.SetActive (false);
		game.GetComponent<GameScript> ().dailyChallengePrompt = prompt;

		var hud = add ("Hud", null, typeof (RectTransform), typeof (Hud)).GetComponent<Hud> ();
		hud.scoreText = text ("Score", hud.transform);
		hud.timeText = text ("Time", hud.transform);
		hud.movesText = text ("Moves", hud.transform);
		hud.profilePic = add ("Profile", hud.transform, typeof (RectTransform), typeof (Image)).GetComponent<Image> ();

		var calendar = add ("Calendar", null, typeof (RectTransform), typeof (calendarScript)).GetComponent<calendarScript> ();
		var parent = calendar.transform;
		calendar.calendarObject = rect ("Grid", parent, 560, 430);
		calendar.cursor = add ("Cursor", calendar.calendarObject.transform, typeof (RectTransform), typeof (Image));
		// The day prefabs are assets outside the scene's roots, so they get no Update until they
		// are instantiated, which names each copy with a (Clone) suffix; only the two day items
		// get a Number label.
		calendar.dayItem = prefab ("DayItem", true);
		calendar.currentDayItem = prefab ("CurrentDayItem", true);
		calendar.dayCrown = prefab ("DayCrown", false);
		calendar.currentDayCrown = prefab ("CurrentDayCrown", false);
		calendar.pastDayCrown = prefab ("PastDayCrown", false);
		calendar.monthHeader = add ("MonthHeader", parent, typeof (RectTransform));
		text ("Label", calendar.monthHeader.transform);
		calendar.tinyCrown = add ("TinyCrown", parent, typeof (RectTransform), typeof (Image)).GetComponent<Image> ();
		calendar.todaysHeader = text ("Today", parent);
		calendar.castleDaysInMonth = text ("DaysInMonth", parent);
		calendar.calendarProgressStarLabel = text ("Wins", parent);
		// The button comes first because its Label is parented under it; onPlayRePlay is bound as
		// a delegate to this calendar instance.
		calendar.playReplayButton = button ("PlayReplay", parent, calendar.onPlayRePlay);
		calendar.playRePlay = text ("Label", calendar.playReplayButton.transform);
		calendar.progressBar = rect ("ProgressBar", parent, 517, 20);
		calendar.house_01 = add ("House1", parent, typeof (RectTransform), typeof (Image));
		calendar.house_02 = add ("House2", parent, typeof (RectTransform), typeof (Image));
		calendar.house_03 = add ("House3", parent, typeof (RectTransform), typeof (Image));
		calendar.left = button ("Left", parent, calendar.onMonthPrev);
		calendar.right = button ("Right", parent, calendar.onMonthNext);
	}

	static void camera () {
		add ("MainCamera", null, typeof (Camera), typeof (PixelPerfectCamera)).GetComponent<Camera> ().orthographic = true;
	}

	/// <summary>
	/// The GameObject constructor makes the object a root, and SetParent takes it back out when a
	/// parent is given; with no parent it stays a root, after the existing ones.
	/// </summary>
	static GameObject add (string name, Transform parent, params Type[] types) {
		var go = new GameObject (name, types);
		if (parent != null) go.transform.SetParent (parent);
		return go;
	}

	static GameObject rect (string name, Transform parent, float width, float height) {
		var go = add (name, parent, typeof (RectTransform));
		go.GetComponent<RectTransform> ().sizeDelta = new Vector2 (width, height);
		return go;
	}

	static Text text (string name, Transform parent) {
		return add (name, parent, typeof (RectTransform), typeof (Text)).GetComponent<Text> ();
	}

	static Button button (string name, Transform parent, UnityAction onClick) {
		var button = add (name, parent, typeof (RectTransform), typeof (Image), typeof (Button)).GetComponent<Button> ();
		button.onClick.AddListener (onClick);
		return button;
	}

	/// <summary>
	/// A day's prefab: a Button with its Image, and with a Text child for the day's number.
	/// </summary>
	static GameObject prefab (string name, bool number) {
		// The Number child is parented under the asset, so it stays out of the roots even though
		// it is added after MakeAsset.
		var go = add (name, null, typeof (RectTransform), typeof (Image), typeof (Button)).MakeAsset ();
		if (number) text ("Number", go.transform);
		return go;
	}

	/// <summary>
	/// Runs one command of input; one that names no object, or fails, prints a line that says so.
	/// </summary>
	public static void Run (string line) {
		// Empty entries are dropped, so runs of spaces act as one separator and a blank line does
		// nothing.
		var words = line.Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		// A missing word, a bad number or an unknown path throws and ends in the catch below, so
		// one bad command never stops the input loop.
		try {
			switch (words [0]) {
			case "load": Application.LoadLevel (words [1]); break;
			case "screen": Screen.width = int.Parse (words [1]); Screen.height = int.Parse (words [2]); break;
			// A frame given no length lasts 1/60 s; the invariant culture parses 0.5 the same way
			// on every locale.
			case "frame": Application.Frame (words.Length > 1 ? float.Parse (words [1], CultureInfo.InvariantCulture) : 1 / 60f); break;
			case "enter": Find (words [1]).SendMessage ("OnMouseEnter"); break;
			case "exit": Find (words [1]).SendMessage ("OnMouseExit"); break;
			case "down": Find (words [1]).SendMessage ("OnMouseDown"); break;
			case "click": Click (Find (words [1])); break;
			case "send": Find (words [1]).SendMessage (words [2], words.Length > 3 ? (object) int.Parse (words [3]) : null); break;
			case "pause":
			case "resume":
				// Roots are copied first because a handler may add or remove roots; every object
				// in each tree, active or not, gets true on pause and false on resume.
				foreach (var root in GameObject.roots.ToArray ()) root.BroadcastMessage ("OnApplicationPause", words [0] == "pause");
				break;
			case "show":
				foreach (var root in words.Length > 1 ? new [] { Find (words [1]) } : GameObject.roots.ToArray ()) show (root, words.Length > 1 ? words [1] : root.name);
				break;
			default: Console.WriteLine ("unknown command: " + words [0]); break;
			}
		} catch (Exception e) {
			// GetBaseException unwraps the TargetInvocationException that reflection puts around
			// errors from a called script method, so the script's own message is printed.
			Console.WriteLine (words [0] + ": " + e.GetBaseException ().Message);
		}
	}

	/// <summary>
	/// The object at a path of names from a root, joined by '/', where a number picks a child by its index.
	/// </summary>
	public static GameObject Find (string path) {
		// For example, Calendar/Grid/4/Cursor takes the first root named Calendar, its child Grid,
		// Grid's fifth child, then that child's child Cursor; a name made of digits always counts
		// as an index, and the first of several same-named siblings wins.
		var names = path.Split ('/');
		var go = GameObject.roots.FirstOrDefault (root => root.name == names [0]);
		foreach (var name in names.Skip (1)) {
			if (go == null) break;
			var children = childrenOf (go);
			int index;
			// ElementAtOrDefault gives null for an index past the end, which ends the walk like an
			// unknown name.
			go = int.TryParse (name, out index) ? children.ElementAtOrDefault (index) : children.FirstOrDefault (child => child.name == name);
		}
		if (go == null) throw new ArgumentException ("no object at " + path);
		return go;
	}

	/// <summary>
	/// A click on the object's Button, which is ignored while the Button is not interactable.
	/// </summary>
	public static void Click (GameObject go) {
		var button = go.GetComponent<Button> ();
		if (button.interactable) button.onClick.Invoke ();
	}

	static void show (GameObject go, string path) {
		var line = path + (path.EndsWith (go.name) ? "" : " " + go.name) + (go.activeSelf ? " active" : " inactive") + " at " + go.transform.localPosition + " scale " + go.transform.localScale;
		var text = go.GetComponent<Text> ();
		if (text != null) line += " text \"" + text.text + "\"";
		var image = go.GetComponent<Image> ();
		if (image != null) line += " alpha " + image.color.a.ToString ("0.##") + (image.enabled ? " enabled" : " disabled");
		var button = go.GetComponent<Button> ();
		if (button != null) line += button.interactable ? " interactable" : " not interactable";
		var rect = go.transform as RectTransform;
		if (rect != null) line += " rect " + rect.rect.width + "x" + rect.rect.height;
		var camera = go.GetComponent<Camera> ();
		if (camera != null) line += " size " + camera.orthographicSize;
		Console.WriteLine (line);
		var children = childrenOf (go);
		for (var i = 0; i < children.Count; i++) {
			// A child's name goes into its path only when no sibling shares it, and its index goes
			// in otherwise, so every printed path leads Find back to the same object even among
			// same-named siblings.
			var unique = children.Count (child => child.name == children [i].name) == 1;
			show (children [i], path + "/" + (unique ? children [i].name : "" + i));
		}
	}

	static List<GameObject> childrenOf (GameObject go) {
		return Enumerable.Range (0, go.transform.childCount).Select (i => go.transform.GetChild (i).gameObject).ToList ();
	}
}
