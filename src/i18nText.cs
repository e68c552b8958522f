/*
 * Shows a translated string on a UI Text: Start registers it with I18NManager, then SetLanguage
 * picks the Asian or regular font and looks up the string.
 */
using UnityEngine;
using UnityEngine.UI;

public class i18nText:MonoBehaviour,Translatable{
	public Strings.id value;
	private Text text;
	
	void Start(){
		text = transform.GetComponent<Text>();
		I18NManager.Register(this);
		SetLanguage(I18NManager.instance.CurrentLanguage);
	}
	void Awake(){
	}
	public void SetLanguage(SystemLanguage lang){
		if(I18NManager.instance.isAsian(lang)){
			text.font = I18NManager.instance.asianFont;	
		}
		else{
			text.font = I18NManager.instance.regularFont;
		}
		text.text = Strings.GetSafe(value);
		
	}
	
}
