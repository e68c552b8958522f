using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's texts in each language that has a table; English for the others.
/// </summary>
public static class Strings {
	public enum id {
		YouWin,
		YouLose,
		Retry,
		NewGame,
		Options,
		Sound,
		Music,
		ChooseTheme,
		SaveOptions,
		Exit,
		Save,
		Load,
		Test,
		Score,
		Best
	}

	/// <summary>
	/// The current language's table.
	/// </summary>
	public static Dictionary<id, string> Get = new Dictionary<id, string>();
	private static Dictionary<SystemLanguage, Dictionary<id, string>> tables = new Dictionary<SystemLanguage, Dictionary<id, string>>();

	/// <summary>
	/// The Japanese table leaves out the debug buttons' texts.
	/// </summary>
	public static void BuildStrings() {
		tables[SystemLanguage.English] = new Dictionary<id, string>() {
			{id.YouWin, "You Win!"}, {id.YouLose, "You Lose"}, {id.Retry, "Retry"}, {id.NewGame, "New Game"},
			{id.Options, "Options"}, {id.Sound, "Sound"}, {id.Music, "Music"}, {id.ChooseTheme, "Choose Theme"},
			{id.SaveOptions, "Save Options"}, {id.Exit, "Exit"}, {id.Save, "Save"}, {id.Load, "Load"},
			{id.Test, "Test"}, {id.Score, "Score"}, {id.Best, "Best"}
		};
		tables[SystemLanguage.Japanese] = new Dictionary<id, string>() {
			{id.YouWin, "クリア！"}, {id.YouLose, "ゲームオーバー"}, {id.Retry, "リトライ"}, {id.NewGame, "ニューゲーム"},
			{id.Options, "オプション"}, {id.Sound, "効果音"}, {id.Music, "音楽"}, {id.ChooseTheme, "テーマを選ぶ"},
			{id.SaveOptions, "設定を保存"}, {id.Exit, "終了"}, {id.Score, "スコア"}, {id.Best, "ベスト"}
		};
	}

	public static void SetLanguage(SystemLanguage lang) {
		if (!tables.TryGetValue(lang, out Get))
			Get = tables[SystemLanguage.English];
	}

	/// <summary>
	/// The current text, or the English one where the current table lacks the id.
	/// </summary>
	public static string GetSafe(id value) {
		string text;
		return Get.TryGetValue(value, out text) ? text : tables[SystemLanguage.English][value];
	}
}
