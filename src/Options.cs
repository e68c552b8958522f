using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options screen holding sound and music toggles; OK reads the sound toggle.
/// </summary>
public class Options:MonoBehaviour {

	Toggle Sound;
	Toggle Music;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
		
	public void OK(){
		if(Sound.isOn){
		}
	}
}
