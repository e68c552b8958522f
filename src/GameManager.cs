using UnityEngine;

/// <summary>
/// Game manager component attached to a scene object.
/// </summary>
public class GameManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
