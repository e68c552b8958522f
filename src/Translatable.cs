using UnityEngine;

/// <summary>
/// A text that I18NManager tells when the language changes.
/// </summary>
public interface Translatable {
	void SetLanguage(SystemLanguage lang);
}
