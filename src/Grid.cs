/*
 * Runs a 2048-style sliding-tile game on a gridWidth by gridHeight board of GridCell objects, each
 * holding a numeric value and, when occupied, a Block that shows it. Arrow keys, the SwipeFourWay
 * event and the on-screen arrow buttons all lead to Swipe, which calls Resolve on every cell,
 * starting with the cells nearest the edge the tiles move toward. Resolve calls Move, which
 * transfers or merges values and blocks, adds score and can trigger a win. After a swipe, one new
 * 2 is placed and HasMoves decides whether the game ends. Blocks are recycled through a stack of
 * freed blocks, and the board, the best score and the sound settings are kept in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

public class Grid : MonoBehaviour {

	//toggable vars
	private const int winValue = 2048;
	/// <summary>
	/// Indexed [x, y]: x is the column and y the row, with row 0 on top, since GridToWorld negates
	/// y and Up moves tiles toward y = 0. Every element is null until Clear first runs.
	/// </summary>
	public GridCell[,] grid;
	private bool debug = false;
	public Transform winObject;
	public Transform loseObject;
	public Transform background;
	/// <summary>
	/// Only Running lets keys, swipes and arrow buttons move tiles. GameOver and Win wait for N or
	/// a tap, and Paused is set while the IMGUI options menu is open.
	/// </summary>
	public GameState gameState = GameState.Running;
	private Transform currentBackground;
	public Block blockPrefab;
	/// <summary>
	/// Read once in Awake to size the array, so changing the width or height afterwards does not
	/// resize the board.
	/// </summary>
	public int gridWidth = 4;
	public int gridHeight = 4;
	/// <summary>
	/// Used by GridToWorld as the spacing of cell centres in world units.
	/// </summary>
	public Vector2 worldCellSize = new Vector2(2f, 2f);

	//gui
	private bool showHelp = false;
	public GUISkin guiSkin;
	private bool showOptions = false;
	/// <summary>
	/// Reset at the start of each Update and set by Move. Swipe reads it to decide whether a new
	/// tile is added.
	/// </summary>
	private bool moved = false;
	public GUIContent arrowUp;
	public GUIContent arrowDown;
	public GUIContent arrowLeft;
	public GUIContent arrowRight;
	public bool soundEnabled = true;
	public bool musicEnabled = true;
	/// <summary>
	/// Time of the last EndGame or WinGame call. Taps only start a new game once endGameTimeout has
	/// passed since then.
	/// </summary>
	private float endGameTime = 0f;
	private int bestScore = 0;
	private int score = 0;
	/// <summary>
	/// While true, OnGUI draws only the centred Retry or New Game button and skips the arrow
	/// buttons, the options menu and the score labels.
	/// </summary>
	private bool newGUI = true;

	//audio
	public AudioClip newGameSound;
	public AudioClip upgradeSound;
	public AudioClip loseGameSound;
	public AudioClip winGameSound;
	/// <summary>
	/// Index 0 of the AudioSource components plays effects; index 1 (musicSource) plays music.
	/// </summary>
	private AudioSource audioSource;
	private AudioSource musicSource;
	public UnityEngine.UI.Text scoreGUItext;
	public UnityEngine.UI.Text bestGUItext;
	public Font i18nFont;

	//hack
	private bool i18nInit = false;
	/// <summary>
	/// Deactivated in the first Update, right after the system language is applied.
	/// </summary>
	public Canvas optionsTempHack;

	/// <summary>
	/// Needs at least two AudioSource components on this object. Strings are built before LoadI18n
	/// reads them. LoadTheme runs while every cell is still null and skips them all; LoadGame or
	/// NewGame then create the cells through Clear.
	/// </summary>
	void Awake() {
		AudioSource[] audioSources = GetComponents<AudioSource>();
		musicSource = audioSources[1];
		audioSource = audioSources[0];
		grid = new GridCell[gridWidth, gridHeight];
		SwipeFourWay.Swipe += AndroidSwiper;
		bestScore = PlayerPrefs.GetInt("best");
		Strings.BuildStrings ();
		// Japanese is applied here, and the first Update applies Application.systemLanguage again.
		LoadI18n (SystemLanguage.Japanese);
		LoadSettings ();
		LoadBackground (background);
		Theme.BuildStockThemes ();
		LoadTheme (Theme.DefaultTheme);
		// Falls back to a fresh game when no save flag or save string exists.
		if (!LoadGame ()) {
			NewGame ();
		}

		if (musicEnabled && !musicSource.isPlaying)
			musicSource.Play ();
		// Score is 0 here unless it changed earlier, since the save holds only cell values.
		scoreGUItext.text = score.ToString();
		bestGUItext.text = bestScore.ToString ();
	}

	/// <summary>
	/// Stores only the cell values, as a comma string, plus a flag that LoadGame checks. Score and
	/// game state are not saved. Called from Exit and OnApplicationQuit.
	/// </summary>
	void SaveGame() {
		PlayerPrefs.SetString ("saveGameStandard", SerializeStandardGrid (grid));
		PlayerPrefs.SetInt ("saveExists", 1);
		PlayerPrefs.Save ();
	}

	//returns false if no data exists
	bool LoadGame() {
		// Both a set flag and a non-empty string are needed before anything is loaded.
		if (PlayerPrefs.GetInt ("saveExists") == 0)
			return false;
		string serial = PlayerPrefs.GetString ("saveGameStandard");
		if (serial == null || serial == string.Empty) 
			return false;
		LoadStandard (serial);
		return true;
	}

	/// <summary>
	/// Entry i maps to x = i % gridWidth and y = i / gridWidth, matching the row-major order of
	/// SerializeStandardGrid. For example, with width 4, entry 6 goes to (2, 1). Entries of 0 leave
	/// the cell empty, and a non-numeric entry makes Convert.ToInt32 throw.
	/// </summary>
	void LoadStandard(string save) {
		string[] values = save.Split (',');
		// Clearing first returns the current blocks to the pool and creates fresh cells, so Add
		// finds every target empty.
		Clear ();
		for (int i = 0; i < values.Length; i++) {
			int val = System.Convert.ToInt32(values[i]);
			int x = i % gridWidth;
			int y = i / gridWidth;
			if (val > 0) {
				Add (x, y, val);
			}
		}
	}

	/// <summary>
	/// The bools are stored as 1 or 0, which LoadSettings turns back into true or false.
	/// </summary>
	public void SaveSettings() {
		PlayerPrefs.SetInt ("soundEnabled", System.Convert.ToInt32 (soundEnabled));
		PlayerPrefs.SetInt ("musicEnabled", System.Convert.ToInt32 (musicEnabled));
		PlayerPrefs.Save ();
	}
	
	void LoadSettings() {
		// A missing key keeps the default, so sound and music stay on until SaveSettings has stored
		// them.
		soundEnabled = PlayerPrefs.GetInt("soundEnabled", System.Convert.ToInt32 (soundEnabled)) == 0 ? false : true;
		musicEnabled = PlayerPrefs.GetInt("musicEnabled", System.Convert.ToInt32 (musicEnabled)) == 0 ? false : true;
	}

	/// <summary>
	/// Walks the rows from top to bottom and the columns from left to right, joining values with
	/// commas. A 4x4 board yields 16 values that LoadStandard maps back by position.
	/// </summary>
	string SerializeStandardGrid(GridCell[,] cells) {
		//4,2,4,0,0,0,2,4,8,32,64,128,8,0,0,1024
		string ret = string.Empty;
		for (int y = 0; y < gridHeight; y++) {
			for (int x = 0; x < gridWidth; x++) {
				ret+=grid[x,y].value.ToString ();
				// Adds a comma after every cell except the very last one, so the string has no
				// trailing comma.
				if (y!=gridHeight-1||x!=gridWidth-1)
					ret+=",";
			}
		}
		return ret;
	}

	private void UnSerializeStandardGrid(string serial, ref GridCell[,] cells) {
		string[] values = serial.Split (',');
	}

	/// <summary>
	/// Sets the language in both Strings and I18NManager, then writes the localized win and lose
	/// text into two TextMesh objects each. Both overlays must have a "WinFore" child with a
	/// "WinBack" child below it, or GetComponent is called on null.
	/// </summary>
	private void LoadI18n(SystemLanguage lang) {
		Strings.SetLanguage(lang);
		I18NManager.instance.SetLanguage(lang);
		Transform you_win = winObject.FindChild("WinFore");
		you_win.GetComponent<TextMesh>().text = Strings.Get [Strings.id.YouWin];
		you_win.FindChild("WinBack").GetComponent<TextMesh>().text = Strings.Get [Strings.id.YouWin];
		Transform you_lose = loseObject.FindChild("WinFore");
		you_lose.GetComponent<TextMesh>().text = Strings.Get [Strings.id.YouLose];
		you_lose.FindChild("WinBack").GetComponent<TextMesh>().text = Strings.Get [Strings.id.YouLose];
	}

	/// <summary>
	/// Destroys any previous instance before instantiating the new one.
	/// </summary>
	private void LoadBackground(Transform backgroundPrefab) {
		if (currentBackground != null)
			DestroyObject (currentBackground);
		currentBackground = Instantiate (backgroundPrefab) as Transform;
	}

	/// <summary>
	/// After Block.LoadTheme, re-themes each occupied cell. The null check matters because Awake
	/// calls this before any cell exists.
	/// </summary>
	public void LoadTheme(Theme theme) {
		Block.LoadTheme(theme, 11);
		for (int i=0;i<gridHeight; i++) {
			for (int j=0;j<gridWidth; j++) {
				if (grid[j,i]!=null&&!grid[j,i].IsEmpty())
					grid[j,i].SetTheme();
			}
		}
	}

	Theme GetCurrentTheme() {
		return Block.currentTheme;
	}


	/// <summary>
	/// Translates the swipe event into the matching SwipeDir. Swipes are ignored unless the game is
	/// Running, which Swipe itself does not check.
	/// </summary>
	private void AndroidSwiper(SwipeFourWay.SwipeDirection direction) {
		if (gameState == GameState.Running) {
			if (direction == SwipeFourWay.SwipeDirection.Up)
				Swipe(SwipeDir.Up);
			if (direction == SwipeFourWay.SwipeDirection.Down)
				Swipe(SwipeDir.Down);
			if (direction == SwipeFourWay.SwipeDirection.Left)
				Swipe(SwipeDir.Left);
			if (direction == SwipeFourWay.SwipeDirection.Right)
				Swipe(SwipeDir.Right);
		}
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Runs only on the first frame; the flag keeps the language and the canvas from being
		// reset on every frame.
		if (!i18nInit) {
			LoadI18n(Application.systemLanguage);
			optionsTempHack.gameObject.SetActive(false);
			i18nInit = true;
		}
		moved = false;
		// F4 forces a loss and F5 a win, in any state.
		if (Input.GetKeyDown(KeyCode.F4)) {
			EndGame();
		}
		if (Input.GetKeyDown(KeyCode.F5)) {
			WinGame();
		}
		if (gameState == GameState.Running) {
			//standard controls
			if (Input.GetKeyDown(KeyCode.UpArrow))
				Swipe (SwipeDir.Up);
			if (Input.GetKeyDown(KeyCode.DownArrow))
				Swipe (SwipeDir.Down);
			if (Input.GetKeyDown(KeyCode.LeftArrow))
				Swipe (SwipeDir.Left);
			if (Input.GetKeyDown(KeyCode.RightArrow))
				Swipe (SwipeDir.Right);
		}
		else if (gameState == GameState.GameOver) {
			if (Input.GetKeyDown(KeyCode.N))
				NewGame();
			// The endGameTimeout delay means a touch within a second of the game ending does not
			// start a new game.
			if (Time.time > endGameTime+endGameTimeout && Input.touchCount > 0) {
				Touch touch = Input.GetTouch(0);
				if (touch.tapCount > 0)
					NewGame ();
			}
		}
		else if (gameState == GameState.Win) {
			if (Input.GetKeyDown(KeyCode.N))
				NewGame();
			if (Time.time > endGameTime+endGameTimeout && Input.touchCount > 0) {
				Touch touch = Input.GetTouch(0);
				if (touch.tapCount > 0)
					NewGame ();
			}
		}
		// R adds one random 2 and C one 1024, in any state. Each does nothing if no cell is empty.
		if (Input.GetKeyDown(KeyCode.R))
			AddRandom2s(1);
		if (Input.GetKeyDown(KeyCode.C))
			AddRandom(1,1024);
		if (Input.GetKeyDown(KeyCode.N))
			NewGame();
	}

	/// <summary>
	/// Clears every merged flag so that each cell can absorb at most one merge per swipe. The loops
	/// resolve the cells nearest the destination edge first, so each tile slides only after the
	/// tiles ahead of it have settled. Example for Left on row [2,2,2,0]: x0 stays, x1 merges into
	/// x0 to make 4, and x2 stops at x1 because x0 is marked merged, giving [4,2,0,0].
	/// </summary>
	public void Swipe(SwipeDir dir) {
		foreach (GridCell cell in grid)
			cell.merged = false;
		switch (dir) {
		case SwipeDir.Down:
			// Down starts from the bottom row and works upward.
			for (int j=gridHeight -1 ; j >=0; j--) {
				for (int i=0; i<gridWidth; i++) {
					Resolve (i, j, dir);
				}
			}
			break;
		case SwipeDir.Up:
			// Up starts from row 0, the top row, and works downward.
			for (int j=0; j < gridHeight; j++) {
				for (int i=0; i<gridWidth; i++) {
					Resolve (i, j, dir);
				}
			}
			break;
		case SwipeDir.Left:
			for (int i=0; i < gridWidth; i++) {
				for (int j=0; j<gridHeight; j++) {
					Resolve (i, j, dir);
				}
			}
			break;
		case SwipeDir.Right:
			for (int i=gridWidth-1; i >=0; i--) {
				for (int j=0; j<gridHeight; j++) {
					Resolve (i, j, dir);
				}
			}
			break;
		}
		// A new 2 is added only when something moved. If no cell is free for it, the game ends.
		// Unless the move won, the move check then runs again on the board with the new tile.
		if (HasMoves()) {
			if (moved && !AddRandom2s(1))
					EndGame();
			if (gameState == GameState.Running && !HasMoves())
				EndGame ();
		} else {
			EndGame();
		}
	}

	/// <summary>
	/// Hides both overlays, resets the score (the best score is kept), rebuilds the board with two
	/// random 2s and resumes play.
	/// </summary>
	public void NewGame() {
		winObject.gameObject.SetActive(false);
		loseObject.gameObject.SetActive(false);
		score = 0;
		scoreGUItext.text = score.ToString();
		Clear ();
		AddRandom2s(2);
		gameState = GameState.Running;
		if (soundEnabled) {
			audioSource.pitch = 1f;
			audioSource.PlayOneShot(newGameSound);
		}
	}

	/// <summary>
	/// Saves the board before quitting.
	/// </summary>
	public void Exit() {
		SaveGame ();
		Application.Quit();
	}

	/// <summary>
	/// Records the time for the tap delay in Update and sets GameOver, which stops further moves.
	/// </summary>
	public void EndGame() {
		endGameTime = Time.time;
		gameState = GameState.GameOver;
		loseObject.gameObject.SetActive(true);
		if (soundEnabled) {
			audioSource.pitch = 1f;
			audioSource.PlayOneShot(loseGameSound);
		}
	}

	/// <summary>
	/// Works like EndGame, but shows the win overlay and sets Win.
	/// </summary>
	public void WinGame() {
		endGameTime = Time.time;
		gameState = GameState.Win;
		winObject.gameObject.SetActive(true);
		if (soundEnabled) {
			audioSource.pitch = 1f;
			audioSource.PlayOneShot(winGameSound);
		}
	}

	/// <summary>
	/// Returns true as soon as any cell is empty or has a neighbour it can combine with; it only
	/// checks the count against zero.
	/// </summary>
	bool HasMoves() {
		for (int j=0; j < gridHeight; j++) {
			for (int i=0; i < gridWidth; i++) {
				if (grid[i,j].IsEmpty())
					return true;
				if (CountAdjacentMoves(i,j)>0)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts how many of the up to four in-range neighbours can combine with the cell. The bounds
	/// tests skip neighbours outside the board, so corner (0,0) checks only the cell to its right
	/// and the cell below.
	/// </summary>
	int CountAdjacentMoves(int x, int y) {
		int adj = 0;
		GridCell cell = grid[x,y];
		adj += x <= 0 ? 0 : (GridCell.CanCombine (grid[x-1,y],cell) ? 1 : 0);
		adj += x >= gridWidth-1 ? 0 : (GridCell.CanCombine (grid[x+1,y],cell) ? 1 : 0);
		adj += y <= 0 ? 0 : (GridCell.CanCombine (grid[x,y-1],cell) ? 1 : 0);
		adj += y >= gridHeight-1 ? 0 : (GridCell.CanCombine (grid[x,y+1],cell) ? 1 : 0);
		return adj;
	}

	/// <summary>
	/// Returns whether at least count cells are empty; a count of 0 always passes.
	/// </summary>
	bool FreeCells(int count) {
		int cnt = 0;
		for (int j=0; j < gridHeight; j++) {
			for (int i=0; i < gridWidth; i++) {
				if (grid[i,j].IsEmpty())
					cnt++;
			}
		}
		if (cnt < count)
			return false;
		return true;
	}

	bool AddRandom2s (int count) {
		return AddRandom (count, 2);
	}

	/// <summary>
	/// Collects the empty cells and fails without placing anything if there are fewer than count.
	/// Each pick removes its cell from the list, so the cells are distinct. For example, with 3
	/// empty cells and count 2, r is first drawn from 0..2 and then from 0..1, since the integer
	/// Random.Range excludes its maximum.
	/// </summary>
	bool AddRandom(int count, int val) {
		List<Vector2> candidates = new List<Vector2>();
		for (int j=0; j < gridHeight; j++) {
			for (int i=0; i < gridWidth; i++) {
				if (grid[i,j].IsEmpty ())
					candidates.Add (new Vector2(i,j));
			}
		}
		if (candidates.Count < count)
			return false;
		for (;count>0; count--) {
			int r = Random.Range (0, candidates.Count);
			Add ((int)candidates[r].x, (int)candidates[r].y, val);
			candidates.RemoveAt (r);
		}
		return true;
	}

	/// <summary>
	/// Refuses an occupied cell. Otherwise it sets the value and attaches a pooled block (reset,
	/// initialised, then re-activated) or, when the pool is empty, a new instance of blockPrefab.
	/// </summary>
	bool Add(int x, int y, int value) {
		if (!grid[x,y].IsEmpty())
			return false;
		grid [x, y].value = value;
		if (freeBlocks.Count > 0) {
			Block b = freeBlocks.Pop();
			b.ResetBlock();
			b.Init(grid[x,y], x, y, value);
			grid [x, y].block = b;
			b.gameObject.SetActive(true);
		} else {
			Block b = Instantiate(blockPrefab) as Block;
			b.Init(grid[x,y], x, y, value);
			grid[x,y].block = b;
		}
		return true;
	}

	private float cellGuiWidth = 48f;

	/// <summary>
	/// The method scans from the cell toward the swipe edge to the first occupied cell. If the
	/// values match and that cell was not merged this swipe, the tiles merge. Otherwise the tile
	/// stops next to the occupied cell, or stays put if it is already adjacent.
	/// </summary>
	void Resolve (int x, int y, SwipeDir dir) {
		if (grid[x,y].IsEmpty())
			return;
		int target = 0;
		switch (dir) {
		case SwipeDir.Up:
			if (y == 0) return;
			target = y-1;
			// Empty-bodied loop: it stops at the first occupied cell above, or at -1 if every cell
			// above is empty.
			for (;target>-1 && grid[x,target].IsEmpty();target--);
			// Everything above is empty, so the tile slides all the way to row 0.
			if (target == -1) {
				Move (x, y, x, 0, false);
				break;
			}
			// The merged check stops chain merges. For the column 2,2,4 (top to bottom), the first
			// two merge into a 4 marked merged, so the lower 4 stops beneath it instead of
			// becoming 8.
			if (grid [x, y].value == grid [x, target].value && !grid [x, target].merged)
				Move (x, y, x, target, true);
			else if (target+1 != y)
				Move (x, y, x, target+1, false);
			break;
		case SwipeDir.Down:
			// Tiles already on the bottom edge stay; break here has the same effect as the return
			// used for Up.
			if (y == gridHeight-1) break;
			target = y+1;
			for (;target<gridHeight && grid[x,target].IsEmpty();target++);
			if (target==gridHeight) {
				Move (x, y, x, gridHeight-1, false);
				break;
			}
			if (grid [x, y].value == grid [x, target].value && !grid [x, target].merged)
				Move (x, y, x, target, true);
			else if (target-1 != y)
				Move (x, y, x, target-1, false);
			break;
		case SwipeDir.Left:
			if (x == 0) break;
			target = x-1;
			for (;target>-1 && grid[target,y].IsEmpty();target--);
			if (target == -1) {
				Move (x, y, 0, y, false);
				break;
			}
			if (grid [x, y].value == grid [target, y].value && !grid [target, y].merged)
				Move (x, y, target, y, true);
			else if (target+1 !=x)
				Move (x, y, target+1, y, false);
			break;
		case SwipeDir.Right:
			if (x == gridWidth-1) break;
			target = x+1;
			for (;target<gridWidth && grid[target,y].IsEmpty();target++);
			if (target == gridWidth) {
				Move (x, y, gridWidth - 1, y, false);
				break;
			}
			if (grid [x, y].value == grid [target, y].value && !grid [target, y].merged)
				Move (x, y, target, y, true);
			else if (target-1 !=x)
				Move (x, y, target-1, y, false);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// UpdateBlock runs first, while the source cell still holds its value and block. On a merge,
	/// the score gains twice the source value (8 into 8 adds 16). The source block is handed to
	/// FreeBlock after its move through FreeAfterMove and detached, and the target is upgraded and
	/// checked against winValue. On a plain move, the value and block are transferred instead.
	/// </summary>
	void Move(int x, int y, int toX, int toY, bool upgrade) {
		grid [x, y].UpdateBlock(toX, toY, this, upgrade);
		if (upgrade) {
			// Read before Upgrade and Clear change either cell's value.
			AddScore(grid[x, y].value*2);
			if (grid[toX, toY].block != null) {
				grid[x, y].block.FreeAfterMove(FreeBlock);
				grid[x, y].block = null;
			}
			grid[toX, toY].Upgrade ();
			if (grid[toX, toY].value == winValue)
				WinGame ();
		} else {
			grid [toX, toY].value = grid [x, y].value;
			grid [toX, toY].block = grid [x, y].block;
			grid [x, y].block = null;
		}
		// Clearing the source lets later Resolve calls in the same swipe see it as empty.
		grid [x, y].Clear();
		moved = true;
		if (soundEnabled) {
			if (upgrade) 
				audioSource.PlayOneShot(upgradeSound);
		}
	}

	/// <summary>
	/// Returns the centre of the cell, half a cell in from its corner. Grid y grows downward, so it
	/// is negated. With a cell size of 2, cell (1,2) maps to x = 3 and y = -3.
	/// </summary>
	public Vector3 GridToWorld(int x, int y, float currentZ) {
		Vector3 pos = new Vector3() {
			x = (x * worldCellSize.x) + (worldCellSize.x/2),
			y = (-y * worldCellSize.y) + (worldCellSize.y/2),
			z = currentZ
		};
		return pos;
	}

	/// <summary>
	/// Returns any attached block to the pool and clears the old cell. Each cell is then replaced
	/// by a new GridCell linked to this grid, which also works when the cells are still null on the
	/// first call.
	/// </summary>
	void Clear() {
		for (int j=0; j < gridHeight; j++) {
			for (int i=0; i < gridWidth; i++) {
				if (grid[i,j] != null) {
					if (grid[i,j].block != null) {
						FreeBlock(grid[i, j].block);
						grid[i,j].block = null;
					}
					grid [i, j].Clear ();
				}
				grid[i,j] = new GridCell();
				grid[i,j].parentGrid = this;
				grid[i,j].value = 0;
			}
		}
	}

	/// <summary>
	/// Writes a new best score to PlayerPrefs as soon as it is beaten, so it survives even if the
	/// board is never saved.
	/// </summary>
	private void AddScore(int add) {
		score += add;
		if (score > bestScore) {
			bestScore = score;
			PlayerPrefs.SetInt ("best", bestScore);
			PlayerPrefs.Save ();
		}
		scoreGUItext.text = score.ToString();
		bestGUItext.text = bestScore.ToString();
	}

	/// <summary>
	/// In GameOver or Win, draws a centred button sized at twice its text, placed 15% of the screen
	/// height below centre, and restores the button font size afterwards.
	/// </summary>
	void OnGUI() {
		GUI.skin = guiSkin;
		if (gameState == GameState.GameOver) {
			int backup = GUI.skin.button.fontSize;
			GUI.skin.button.fontSize = 32;
			GUI.skin.font = i18nFont;
			Vector2 retrySize = GUI.skin.button.CalcSize(new GUIContent(Strings.Get[Strings.id.Retry]));
			Vector2 buttonSize = new Vector2(retrySize.x*2,retrySize.y*2);
			if (GUI.Button(new Rect(Screen.width/2-buttonSize.x/2, Screen.height/2-buttonSize.y/2+Screen.height*0.15f, buttonSize.x, buttonSize.y), Strings.Get[Strings.id.Retry])) {
				NewGame ();
			}
			GUI.skin.button.fontSize = backup;
		} else if (gameState == GameState.Win) {
			int backup = GUI.skin.button.fontSize;
			GUI.skin.button.fontSize = 32;
			GUI.skin.font = i18nFont;
			Vector2 retrySize = GUI.skin.button.CalcSize(new GUIContent(Strings.Get[Strings.id.NewGame]));
			Vector2 buttonSize = new Vector2(retrySize.x*2,retrySize.y*2);
			if (GUI.Button(new Rect(Screen.width/2-buttonSize.x/2, Screen.height/2-buttonSize.y/2+Screen.height*0.15f, buttonSize.x, buttonSize.y), Strings.Get[Strings.id.NewGame])) {
				NewGame ();
			}
			GUI.skin.button.fontSize = backup;
		}

		if (!newGUI) {
			// The arrow buttons form a cross: up and down above and below the centre row, and left
			// and right one button width to either side.
			float x = Screen.width / 2 - arrowButtonSize / 2;
			float top = arrowButtonSize / 2 + arrowButtonSize;
			if (gameState == GameState.Running) {
				//mobile controls
				if (GUI.Button(new Rect(x, Screen.height - top - arrowButtonSize / 2, arrowButtonSize, arrowButtonSize), arrowUp)) {
					Swipe(SwipeDir.Up);
				}
				if (GUI.Button(new Rect(x, Screen.height - top + arrowButtonSize / 2, arrowButtonSize, arrowButtonSize), arrowDown)) {
					Swipe(SwipeDir.Down);
				}
				if (GUI.Button(new Rect(x - arrowButtonSize, Screen.height - top, arrowButtonSize, arrowButtonSize), arrowLeft)) {
					Swipe(SwipeDir.Left);
				}
				if (GUI.Button(new Rect(x + arrowButtonSize, Screen.height - top, arrowButtonSize, arrowButtonSize), arrowRight)) {
					Swipe(SwipeDir.Right);
				}
			}
			if (showOptions) {
				//render menu
				gameState = GameState.Paused;
				GUI.skin.box.fontSize = 32;
				Rect optionsRect = new Rect(Screen.width * 0.2f, Screen.height * 0.2f, Screen.width * 0.6f, Screen.height * 0.6f);
				GUI.Box(optionsRect, Strings.Get[Strings.id.Options]);
				GUIStyle originalToggleStyle = GUI.skin.toggle;
				GUI.skin.toggle.fontSize = 28;
				int backup = GUI.skin.button.fontSize;
				GUI.skin.button.fontSize = 24;
				GUIContent soundToggleContent = new GUIContent(" " + Strings.Get[Strings.id.Sound]);
				Vector2 soundToggleSize = GUI.skin.toggle.CalcSize(soundToggleContent);
				// GUI.Toggle returns the new state, so a value different from soundEnabled means
				// the toggle was clicked this frame.
				if (GUI.Toggle(new Rect(Screen.width / 2 - (soundToggleSize.x + 24) / 2, Screen.height / 2 - 168, soundToggleSize.x + 24, soundToggleSize.y), soundEnabled, new GUIContent(" " + Strings.Get[Strings.id.Sound])) != soundEnabled) {
					soundEnabled = !soundEnabled;
				}
				GUIContent musicToggleContent = new GUIContent(" " + Strings.Get[Strings.id.Music]);
				Vector2 musicToggleSize = GUI.skin.toggle.CalcSize(musicToggleContent);
				if (GUI.Toggle(new Rect(Screen.width / 2 - (musicToggleSize.x + 24) / 2, Screen.height / 2 - 84, musicToggleSize.x + 24, musicToggleSize.y), musicEnabled, new GUIContent(" " + Strings.Get[Strings.id.Music])) != musicEnabled) {
					if (musicEnabled) {
						musicEnabled = false;
						if (musicSource.isPlaying)
							musicSource.Stop ();
					} else {
						musicEnabled = true;
						musicSource.Play ();	
					}
				}
				if (GUI.Button(new Rect(Screen.width / 2 - arrowButtonSize / 2 + 96, Screen.height / 2 - arrowButtonSize / 2 + 48, arrowButtonSize, arrowButtonSize), arrowRight)) {
					// Cycling wraps around. With 3 themes, index 2 goes to 3 and wraps to 0. A
					// theme missing from the list gives IndexOf -1, which then becomes 0.
					int themeCycler = Theme.StockThemes.IndexOf(GetCurrentTheme());
					themeCycler++;
					if (themeCycler>=Theme.StockThemes.Count)
						themeCycler = 0;
					LoadTheme(Theme.StockThemes[themeCycler]);
				}
				if (GUI.Button(new Rect(Screen.width / 2 - arrowButtonSize / 2 - 96, Screen.height / 2 - arrowButtonSize / 2 + 48, arrowButtonSize, arrowButtonSize), arrowLeft)) {
					int themeCycler = Theme.StockThemes.IndexOf(GetCurrentTheme());
					themeCycler--;
					// Stepping left from index 0 wraps to the last theme.
					if (themeCycler<0)
						themeCycler = Theme.StockThemes.Count - 1;
					LoadTheme(Theme.StockThemes[themeCycler]);
				}
				int labelFontSizeBackup = GUI.skin.label.fontSize;
				GUI.skin.label.fontSize = 20;
				GUIContent themeSelector = new GUIContent(Strings.Get[Strings.id.ChooseTheme]);
				Vector2 themeSelectorSize = GUI.skin.label.CalcSize(themeSelector);
				GUI.Label (new Rect(Screen.width / 2 - themeSelectorSize.x/2, Screen.height/2 - themeSelectorSize.y/2, themeSelectorSize.x, themeSelectorSize.y), themeSelector);
				GUIContent theName = new GUIContent(GetCurrentTheme().name);
				Vector2 themeNameSize = GUI.skin.label.CalcSize(theName);
				GUI.Label (new Rect(Screen.width / 2 - themeNameSize.x/2, Screen.height/2 - themeNameSize.y/2+48, themeNameSize.x, themeNameSize.y), GetCurrentTheme().name);
				GUI.skin.label.fontSize = labelFontSizeBackup;
				// Stores the toggles and closes the menu. The menu is only reopened by the Options
				// button.
				if (GUI.Button(new Rect(Screen.width / 2 - mainButtonWidth / 2, optionsRect.bottom - mainButtonHeight - 10, mainButtonWidth, mainButtonHeight),Strings.Get[Strings.id.SaveOptions])) {
					SaveSettings();
					gameState = GameState.Running;
					showOptions = !showOptions;
					GUI.skin.button.fontSize = backup;
				}
				GUI.skin.button.fontSize = backup;
				GUI.skin.toggle = originalToggleStyle;
			} else {
				//new game
				if (GUI.Button(new Rect(10, 10, mainButtonWidth, mainButtonHeight), Strings.Get[Strings.id.NewGame])) {
					NewGame ();
				}
				//exit
				if (GUI.Button(new Rect(Screen.width - mainButtonWidth - 10, 10, mainButtonWidth, mainButtonHeight), Strings.Get[Strings.id.Exit])) {
					Application.Quit ();
				}
				//options
				if (GUI.Button(new Rect(Screen.width - mainButtonWidth - 10, 10 + mainButtonHeight + 10, mainButtonWidth, mainButtonHeight), Strings.Get[Strings.id.Options])) {
					showOptions = !showOptions;
				}
				if (debug) {
					if (GUI.Button(new Rect(Screen.width - mainButtonWidth - 10, 10 + (mainButtonHeight + 10) * 2, mainButtonWidth, mainButtonHeight), Strings.Get[Strings.id.Save]))
						SaveGame ();
					if (GUI.Button(new Rect(Screen.width - mainButtonWidth - 10, 10 + (mainButtonHeight + 10) * 3, mainButtonWidth, mainButtonHeight), Strings.Get[Strings.id.Load]))
						LoadGame ();
					// Loads a fixed test board through LoadStandard, discarding the current tiles.
					if (GUI.Button(new Rect(Screen.width - mainButtonWidth - 10, 308, mainButtonWidth, mainButtonHeight), Strings.Get[Strings.id.Test]))
						LoadStandard ("2,4,8,16,32,64,128,256,512,1024,2048,0,0,0,0,0");
					if (GUI.Button(new Rect(Screen.width - mainButtonWidth - 10, 382, mainButtonWidth, mainButtonHeight), GetCurrentTheme().name)) {
						int themeCycler = Theme.StockThemes.IndexOf(GetCurrentTheme());
						themeCycler++;
						if (themeCycler>=Theme.StockThemes.Count)
							themeCycler = 0;
						LoadTheme(Theme.StockThemes[themeCycler]);
					}
				}
				int backup = GUI.skin.label.fontSize;
				GUI.skin.label.fontSize = 28;

				// In landscape, Score and Best are side by side at a third and two thirds of the
				// width; in portrait, they are stacked in the centre.
				if (Screen.width > Screen.height) { //landscape
					Vector2 lblSizeScore = GUI.skin.label.CalcSize(new GUIContent(Strings.Get[Strings.id.Score]));
					GUI.Label(new Rect(Screen.width * 0.33f - lblSizeScore.x / 2, 10, lblSizeScore.x, lblSizeScore.y), Strings.Get[Strings.id.Score]);
					Vector2 lblSizeScoreNum = GUI.skin.label.CalcSize(new GUIContent(score.ToString()));
					GUI.Label(new Rect(Screen.width * 0.33f - lblSizeScoreNum.x / 2, 10 + lblSizeScore.y, lblSizeScoreNum.x, lblSizeScoreNum.y), score.ToString());
					lblSizeScore = GUI.skin.label.CalcSize(new GUIContent(Strings.Get[Strings.id.Best]));
					GUI.Label(new Rect(Screen.width * 0.66f - lblSizeScore.x / 2, 10, lblSizeScore.x, lblSizeScore.y), Strings.Get[Strings.id.Best]);
					lblSizeScoreNum = GUI.skin.label.CalcSize(new GUIContent(bestScore.ToString()));
					GUI.Label(new Rect(Screen.width * 0.66f - lblSizeScoreNum.x / 2, 10 + lblSizeScore.y, lblSizeScoreNum.x, lblSizeScoreNum.y), bestScore.ToString());
				} else { //portrait
					Vector2 lblSizeBest = GUI.skin.label.CalcSize(new GUIContent(Strings.Get[Strings.id.Best]));
					GUI.Label(new Rect(Screen.width / 2 - lblSizeBest.x / 2, 10, lblSizeBest.x, lblSizeBest.y), Strings.Get[Strings.id.Best]);
					Vector2 lblSizeBestNum = GUI.skin.label.CalcSize(new GUIContent(bestScore.ToString()));
					GUI.Label(new Rect(Screen.width / 2 - lblSizeBestNum.x / 2, 10 + lblSizeBest.y, lblSizeBestNum.x, lblSizeBestNum.y), bestScore.ToString());

					Vector2 lblSizeScore = GUI.skin.label.CalcSize(new GUIContent(Strings.Get[Strings.id.Score]));
					GUI.Label(new Rect(Screen.width / 2 - lblSizeScore.x / 2, 10 + lblSizeScore.y * 2, lblSizeScore.x, lblSizeScore.y), Strings.Get[Strings.id.Score]);
					Vector2 lblSizeScoreNum = GUI.skin.label.CalcSize(new GUIContent(score.ToString()));
					GUI.Label(new Rect(Screen.width / 2 - lblSizeScoreNum.x / 2, 10 + lblSizeScore.y * 3, lblSizeScoreNum.x, lblSizeScoreNum.y), score.ToString());
				}

				GUI.skin.label.fontSize = backup;
			}
		}
	}
	
	/// <summary>
	/// Integer values are declared explicitly. Only Running allows moves.
	/// </summary>
	public enum GameState:int {
		Running=0,
		GameOver=1,
		Win=2,
		Paused=3
	}
	
	public enum SwipeDir:int {
		Up = 0,
		Down = 1,
		Left = 2,
		Right = 3
	}

	/// <summary>
	/// Sizes in GUI pixels for the IMGUI buttons; endGameTimeout is in seconds.
	/// </summary>
	private const float arrowButtonSize = 64f;
	private const float mainButtonWidth = 120f;
	private const float mainButtonHeight = 64f;
	private const float endGameTimeout = 1f;
	/// <summary>
	/// Holds deactivated blocks for Add to reuse. 16 is only the initial capacity, and the stack
	/// grows as needed.
	/// </summary>
	private Stack<Block> freeBlocks = new Stack<Block>(16);

	
	/// <summary>
	/// Ignores null, then deactivates the block and pushes it for reuse. Also passed to
	/// FreeAfterMove as the callback for merged-away blocks.
	/// </summary>
	void FreeBlock(Block b, bool callback=false) {
		if (b == null)
			return;
		freeBlocks.Push(b);
		b.gameObject.SetActive(false);
	}


	/// <summary>
	/// Saves the board so that LoadGame can restore it on the next Awake.
	/// </summary>
	void OnApplicationQuit() {
		SaveGame ();
	}

	public void SetSound(bool value) {
		soundEnabled = value;
	}

	/// <summary>
	/// Disabling stops the music only if it is playing. Enabling calls Play whether or not music is
	/// already playing.
	/// </summary>
	public void SetMusic(bool value) {
		if (!value) {
			musicEnabled = false;
			if (musicSource.isPlaying)
				musicSource.Stop ();
		} else {
			musicEnabled = true;
			musicSource.Play ();	
		}
	}
}
