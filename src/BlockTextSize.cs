using UnityEngine;

public class BlockTextSize : MonoBehaviour
{
	TextMesh textMesh;
	GUIStyle style;
	
	float defaultCharacterSize;
	
	int value = 2;
	
	// Use this for initialization
	void Start ()
	{
		textMesh = this.GetComponentInChildren<TextMesh>();
		style = new GUIStyle();
		style.font = textMesh.font;
		
		defaultCharacterSize = textMesh.characterSize;

	}
	
	// Update is called once per frame
	void Update ()
	{
		// The int.MaxValue/2 bound stops doubling before it overflows.
		if(Input.GetKeyDown(KeyCode.I) && value < int.MaxValue/2){
			ChangeValue(value*2);
		}
		if(Input.GetKeyDown(KeyCode.K) && value > 2){
			ChangeValue(value/2);
		}
	}
	void ChangeValue(int val){
		value = val;
		transform.localScale = Vector3.one + (Vector3.one*Mathf.Sqrt(value/2048.0f));
		textMesh.text = value.ToString();
		textMesh.characterSize = defaultCharacterSize-(defaultCharacterSize*(value.ToString().Length-1))/7;
	}
}
