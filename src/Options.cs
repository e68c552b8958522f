using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options screen holding sound and music toggles; OK hands them to the game, stores them and closes
/// the screen.
/// </summary>
public class Options:MonoBehaviour {

	public Grid grid;
	Toggle Sound;
	Toggle Music;
	
	void Awake () {
		Sound = transform.FindChild("Sound").GetComponent<Toggle>();
		Music = transform.FindChild("Music").GetComponent<Toggle>();
	}
	
	// The toggles show the game's settings whenever the screen opens.
	void OnEnable () {
		Sound.isOn = grid.soundEnabled;
		Music.isOn = grid.musicEnabled;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
		
	public void OK(){
		grid.SetSound(Sound.isOn);
		grid.SetMusic(Music.isOn);
		grid.SaveSettings();
		gameObject.SetActive(false);
	}
}
