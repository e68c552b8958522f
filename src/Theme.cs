using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A named colour scheme. Each rank's block and text colour is blended from the theme's colours for
/// rank 1 and for the highest rank.
/// </summary>
public class Theme {
	public string name;
	private Color blockLow;
	private Color blockHigh;
	private Color textLow;
	private Color textHigh;

	public static List<Theme> StockThemes = new List<Theme>();

	public static Theme DefaultTheme {
		get { return StockThemes[0]; }
	}

	public Theme(string name, Color blockLow, Color blockHigh, Color textLow, Color textHigh) {
		this.name = name;
		this.blockLow = blockLow;
		this.blockHigh = blockHigh;
		this.textLow = textLow;
		this.textHigh = textHigh;
	}

	public static void BuildStockThemes() {
		StockThemes = new List<Theme>() {
			new Theme("Classic", new Color(0.93f, 0.89f, 0.85f), new Color(0.93f, 0.76f, 0.18f), new Color(0.47f, 0.43f, 0.40f), new Color(1f, 1f, 1f)),
			new Theme("Ocean", new Color(0.80f, 0.92f, 0.98f), new Color(0.05f, 0.25f, 0.55f), new Color(0.10f, 0.20f, 0.30f), new Color(1f, 1f, 1f)),
			new Theme("Forest", new Color(0.85f, 0.93f, 0.80f), new Color(0.13f, 0.40f, 0.15f), new Color(0.20f, 0.30f, 0.10f), new Color(1f, 1f, 0.90f))
		};
	}

	public static ColorLookup BuildBlockColorLookup(Theme theme, int maxRank) {
		return BuildLookup(theme.blockLow, theme.blockHigh, maxRank);
	}

	public static ColorLookup BuildTextColorLookup(Theme theme, int maxRank) {
		return BuildLookup(theme.textLow, theme.textHigh, maxRank);
	}

	/// <summary>
	/// One colour per rank from 1 to maxRank, in rank order.
	/// </summary>
	static ColorLookup BuildLookup(Color low, Color high, int maxRank) {
		ColorLookup colors = new ColorLookup();
		for (int rank = 1; rank <= maxRank; rank++)
			colors.lookup.Add(Color.Lerp(low, high, (rank - 1) / (float)(maxRank - 1)));
		return colors;
	}
}
