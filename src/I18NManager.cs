using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the current language and the fonts for it, and hands each change of language to every
/// registered Translatable. It wakes before the objects that read it.
/// </summary>
public class I18NManager : MonoBehaviour {
	public static I18NManager instance;
	public Font regularFont;
	public Font asianFont;
	public SystemLanguage CurrentLanguage = SystemLanguage.English;
	private List<Translatable> translatables = new List<Translatable>();

	void Awake() {
		instance = this;
	}

	public static void Register(Translatable translatable) {
		instance.translatables.Add(translatable);
	}

	public void SetLanguage(SystemLanguage lang) {
		CurrentLanguage = lang;
		foreach (Translatable translatable in translatables)
			translatable.SetLanguage(lang);
	}

	public bool isAsian(SystemLanguage lang) {
		return lang == SystemLanguage.Japanese || lang == SystemLanguage.Chinese || lang == SystemLanguage.Korean;
	}
}
