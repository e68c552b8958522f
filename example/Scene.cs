/*
 * Plays Unity's part for a console run of the game. Build creates the objects the scene would
 * hold, wires them into Grid, Options and the HUD, loads the scene and runs the first frames. Main
 * prints View, then reads one command a line and hands it to Do. Do turns the command into a key
 * press, a simulated touch, a GUI click or a direct call on grid or options, and then advances the
 * frames. Do returns text only for an error or once the engine has stopped; otherwise Main prints
 * a fresh View, which reads its state back from the scene's components.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part and no more: builds the scene that the Unity scene holds, runs its frames, turns
/// typed commands into input and prints what a player sees. Fonts and sounds are blank placeholders.
/// </summary>
public class Scene {
	public Grid grid;
	public GameObject options;
	/// <summary>
	/// effects is the Grid object's first AudioSource and music its second; View reads played from
	/// effects and isPlaying from music.
	/// </summary>
	AudioSource effects;
	AudioSource music;
	Text scoreLabel;
	Text bestLabel;
	/// <summary>
	/// The BlockTextSize object's transform, whose scale and child text size View reports.
	/// </summary>
	Transform preview;

	/// <summary>
	/// Commands that become a single key press, accepted only with no argument; Do checks this
	/// table before any other command.
	/// </summary>
	static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>() {
		{"up", KeyCode.UpArrow}, {"down", KeyCode.DownArrow}, {"left", KeyCode.LeftArrow}, {"right", KeyCode.RightArrow},
		{"n", KeyCode.N}, {"r", KeyCode.R}, {"c", KeyCode.C}, {"f4", KeyCode.F4}, {"f5", KeyCode.F5}, {"i", KeyCode.I}, {"k", KeyCode.K}
	};
	/// <summary>
	/// Moves for "swipe &lt;dir&gt;", 100 pixels on one axis, which is above SwipeFourWay's default
	/// minDistance of 50; screen y grows upward, so up is positive.
	/// </summary>
	static readonly Dictionary<string, Vector2> swipes = new Dictionary<string, Vector2>() {
		{"up", new Vector2(0f, 100f)}, {"down", new Vector2(0f, -100f)}, {"left", new Vector2(-100f, 0f)}, {"right", new Vector2(100f, 0f)}
	};

	public static void Main() {
		Scene scene = Build();
		Console.WriteLine(scene.View());
		string line;
		while (Engine.running && (line = Console.ReadLine()) != null) {
			string said = scene.Do(line);
			Console.WriteLine(said ?? scene.View());
		}
		// When input ends while the game still runs, quit is sent so OnApplicationQuit runs and
		// PlayerPrefs are saved.
		if (Engine.running)
			scene.Do("quit");
	}

	/// <summary>
	/// Every field is set before the scene loads; I18NManager wakes first.
	/// </summary>
	public static Scene Build() {
		// Clears any earlier scene and rereads PlayerPrefs, so every Build starts fresh.
		Engine.Reset();
		Scene scene = new Scene();
		// Created first so it is first among the scene's roots; Load wakes roots in order, so its
		// Awake sets instance before later behaviours wake.
		I18NManager i18n = new GameObject("I18NManager").AddComponent<I18NManager>();
		i18n.regularFont = new Font() { name = "Regular" };
		i18n.asianFont = new Font() { name = "Asian" };
		new GameObject("Swipe").AddComponent<SwipeFourWay>();

		GameObject board = new GameObject("Grid");
		Grid grid = scene.grid = board.AddComponent<Grid>();
		// Added before music, so it is the Grid object's first AudioSource.
		scene.effects = board.AddComponent<AudioSource>();
		scene.music = board.AddComponent<AudioSource>();
		scene.music.clip = Clip("music");
		scene.music.loop = true;
		grid.newGameSound = Clip("new game");
		grid.upgradeSound = Clip("upgrade");
		grid.loseGameSound = Clip("lose");
		grid.winGameSound = Clip("win");
		grid.winObject = EndText("Win");
		grid.loseObject = EndText("Lose");
		// Prefab takes Background and Block out of the scene, so they never wake or get frames;
		// only their Instantiate copies join the scene.
		grid.background = Engine.Prefab(new GameObject("Background")).transform;
		GameObject block = Engine.Prefab(new GameObject("Block"));
		// Renderer.Copy gives each copy its own material, so colouring one block leaves the others
		// as they are.
		block.AddComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f);
		grid.blockPrefab = block.AddComponent<Block>();
		// Number reads a block's value from this child TextMesh.
		Child(block.transform, "Text").AddComponent<TextMesh>().color = new Color(0f, 0f, 0f);

		GameObject hud = new GameObject("HUD");
		hud.AddComponent<Canvas>();
		scene.scoreLabel = Label(hud.transform, "ScoreLabel", Strings.id.Score).GetComponent<Text>();
		grid.scoreGUItext = Child(hud.transform, "Score").AddComponent<Text>();
		scene.bestLabel = Label(hud.transform, "BestLabel", Strings.id.Best).GetComponent<Text>();
		grid.bestGUItext = Child(hud.transform, "Best").AddComponent<Text>();

		scene.options = new GameObject("Options");
		grid.optionsTempHack = scene.options.AddComponent<Canvas>();
		scene.options.AddComponent<Options>().grid = grid;
		Label(scene.options.transform, "Title", Strings.id.Options);
		// The toggle command finds these two by name; Title and OK carry no Toggle.
		Label(scene.options.transform, "Sound", Strings.id.Sound).AddComponent<Toggle>();
		Label(scene.options.transform, "Music", Strings.id.Music).AddComponent<Toggle>();
		Label(scene.options.transform, "OK", Strings.id.SaveOptions);

		grid.guiSkin = new GUISkin();
		grid.i18nFont = new Font() { name = "i18n" };
		GameObject textSize = new GameObject("BlockTextSize");
		textSize.AddComponent<BlockTextSize>();
		textSize.transform.position = new Vector3(12f, 0f, 0f);
		scene.preview = textSize.transform;
		Child(textSize.transform, "Text").AddComponent<TextMesh>().text = "2";
		// Awake and OnEnable run inside Load, so every field must be set before this call.
		Engine.Load();
		// Start and the first Updates run here, before the first View.
		Frames();
		return scene;
	}

	static AudioClip Clip(string name) {
		return new AudioClip() { name = name };
	}

	static GameObject Child(Transform parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		return child;
	}

	static GameObject Label(Transform parent, string name, Strings.id value) {
		GameObject label = Child(parent, name);
		label.AddComponent<Text>();
		label.AddComponent<i18nText>().value = value;
		return label;
	}

	/// <summary>
	/// An inactive win or lose text: WinFore in front, with WinBack behind it as its child.
	/// </summary>
	static Transform EndText(string name) {
		GameObject end = new GameObject(name);
		GameObject fore = Child(end.transform, "WinFore");
		fore.AddComponent<TextMesh>();
		Child(fore.transform, "WinBack").AddComponent<TextMesh>();
		end.SetActive(false);
		return end.transform;
	}

	/// <summary>
	/// Runs one typed command and a little over a second of frames. Returns what it says, or null.
	/// </summary>
	public string Do(string line) {
		// At most two parts, so the argument keeps its inner spaces: "click New Game" gives
		// command click and arg "New Game".
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0].ToLowerInvariant() : string.Empty;
		string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
		KeyCode key;
		Vector2 move;
		// Looked up for every command. Only "toggle Sound" or "toggle Music" gives a Toggle.
		Transform control = options.transform.FindChild(arg);
		Toggle toggle = command == "toggle" && control != null ? control.GetComponent<Toggle>() : null;
		// Each branch needs its exact argument shape. Input such as "up 2" or "swipe north" falls
		// through to Unknown command and runs no frames.
		if (keys.TryGetValue(command, out key) && arg == string.Empty)
			Input.Press(key);
		else if (command == "swipe" && swipes.TryGetValue(arg, out move))
			Drag(move);
		else if (command == "tap" && arg == string.Empty)
			Drag(new Vector2(0f, 0f));
		else if (command == "click" && arg != string.Empty)
			GUI.click = arg;
		else if (command == "newgame" && arg == string.Empty)
			grid.NewGame();
		else if (command == "exit" && arg == string.Empty)
			grid.Exit();
		else if (command == "sound" && (arg == "on" || arg == "off"))
			grid.SetSound(arg == "on");
		else if (command == "music" && (arg == "on" || arg == "off"))
			grid.SetMusic(arg == "on");
		else if (command == "options" && arg == string.Empty)
			options.SetActive(true);
		else if (toggle != null || (command == "ok" && arg == string.Empty)) {
			// Returns before any frame runs, so the scene stays as it was.
			if (!options.activeSelf)
				return "The options screen is not open.";
			if (toggle != null)
				toggle.isOn = !toggle.isOn;
			else
				options.GetComponent<Options>().OK();
		} else if (command == "theme" && arg == string.Empty)
			grid.LoadTheme(Theme.StockThemes[(Theme.StockThemes.IndexOf(Block.currentTheme) + 1) % Theme.StockThemes.Count]);
		else if (command == "quit" && arg == string.Empty)
			Application.Quit();
		else
			return "Unknown command: " + line.Trim();
		// An accepted command runs up to 70 frames, a little over a second at 1/60 s each. A
		// pressed key or GUI.click is seen only in the first of them, because both reset at each
		// frame's end.
		Frames();
		return Engine.running ? null : "The game has quit.";
	}

	static void Frames() {
		// Stops early once the quit frame has run, so no frames follow OnApplicationQuit.
		for (int frame = 0; frame < 70 && Engine.running; frame++)
			Engine.Frame();
	}

	/// <summary>
	/// A finger on the screen's middle, moved by move over three frames; a tap does not move.
	/// </summary>
	static void Drag(Vector2 move) {
		// The middle of the 480×800 stub screen, (240, 400).
		Vector2 start = new Vector2(Screen.width / 2, Screen.height / 2);
		int taps = move.x == 0f && move.y == 0f ? 1 : 0;
		for (int step = 0; step < 3; step++) {
			// One touch a frame: Began at the start, Moved halfway, Ended at the full move. For
			// swipe right, x goes 240, 290, 340, and SwipeFourWay then sees dx 100.
			Input.AddTouch(new Touch() {
				position = new Vector2(start.x + move.x * step / 2, start.y + move.y * step / 2),
				phase = new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended }[step],
				tapCount = taps
			});
			Engine.Frame();
		}
	}

	/// <summary>
	/// What a player sees: the HUD, the board from the visible blocks at their places, the end text,
	/// the buttons drawn, the theme's colours, the sounds since the last view, the preview block and
	/// the options screen while it is open.
	/// </summary>
	public string View() {
		StringBuilder view = new StringBuilder();
		view.AppendFormat("{0} {1}   {2} {3}   (font: {4})\n", scoreLabel.text, grid.scoreGUItext.text, bestLabel.text, grid.bestGUItext.text, scoreLabel.font.name);
		Block[] blocks = UnityEngine.Object.FindObjectsOfType<Block>();
		string[,] cells = new string[grid.gridWidth, grid.gridHeight];
		foreach (Block block in blocks) {
			// Row 0 is at the top: the centre of cell (x, y) is at ((x+0.5)·size.x,
			// (0.5−y)·size.y). With cell size 1, a block at (2.5, −0.5) lands in column 2, row 1.
			int x = (int)Math.Round(block.transform.position.x / grid.worldCellSize.x - 0.5f);
			int y = (int)Math.Round(0.5f - block.transform.position.y / grid.worldCellSize.y);
			cells[x, y] = Number(block);
		}
		// One "------+" group per column, such as +------+------+ for two columns.
		string rule = "+" + string.Concat(Enumerable.Repeat("------+", grid.gridWidth));
		view.AppendLine(rule);
		for (int y = 0; y < grid.gridHeight; y++) {
			for (int x = 0; x < grid.gridWidth; x++)
				view.Append("|" + (cells[x, y] ?? string.Empty).PadLeft(5) + " ");
			view.AppendLine("|").AppendLine(rule);
		}
		foreach (Transform end in new[] { grid.winObject, grid.loseObject }.Where(end => end.gameObject.activeSelf))
			view.AppendLine("** " + end.FindChild("WinFore").GetComponent<TextMesh>().text + " **");
		// GUI.buttons holds the labels of the buttons drawn in the last frame's OnGUI.
		if (GUI.buttons.Count > 0)
			view.AppendLine("Buttons: " + string.Join(" ", GUI.buttons.Select(label => "[" + label + "]")));
		view.Append("Theme " + Block.currentTheme.name + ":");
		// One block per distinct number, in ascending order, shown with its renderer colour.
		// int.Parse needs every visible block's text to be a number.
		foreach (Block block in blocks.GroupBy(b => int.Parse(Number(b))).OrderBy(g => g.Key).Select(g => g.First()))
			view.Append(" " + Number(block) + "=" + Hex(block.renderer.material.color));
		view.AppendLine();
		view.AppendFormat("Sounds: {0}; music {1}\n", effects.played.Count == 0 ? "none" : string.Join(", ", effects.played), music.isPlaying ? "playing" : "off");
		// Cleared after printing, so the next view lists only newer sounds.
		effects.played.Clear();
		TextMesh previewText = preview.GetComponentInChildren<TextMesh>();
		// The invariant culture keeps the decimal point a dot.
		view.AppendFormat(CultureInfo.InvariantCulture, "Preview: {0}, scale {1:F3}, text size {2:F3}\n", previewText.text, preview.localScale.x, previewText.characterSize);
		if (options.activeSelf) {
			view.Append(options.transform.FindChild("Title").GetComponent<Text>().text + ":");
			foreach (string name in new[] { "Sound", "Music" }) {
				Transform toggle = options.transform.FindChild(name);
				view.Append((toggle.GetComponent<Toggle>().isOn ? " [x] " : " [ ] ") + toggle.GetComponent<Text>().text);
			}
			view.AppendLine(" [" + options.transform.FindChild("OK").GetComponent<Text>().text + "]");
		}
		return view.ToString();
	}

	static string Number(Block block) {
		return block.GetComponentInChildren<TextMesh>().text;
	}

	static string Hex(Color c) {
		// Each channel from 0 to 1 becomes two hex digits. For 0.5, 127.5 rounds to the even 128,
		// which is 80, so the grey block prints #808080.
		return "#" + string.Concat(new[] { c.r, c.g, c.b }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")));
	}
}
