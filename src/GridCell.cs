using UnityEngine;

/// <summary>
/// One cell of the board: its value, 0 when empty, and the block that shows it.
/// </summary>
public class GridCell {
	public Grid parentGrid;
	public int value = 0;
	public Block block;
	// Set when a merge makes this cell's value; Grid clears it before each swipe.
	public bool merged = false;

	public bool IsEmpty() {
		return value == 0;
	}

	/// <summary>
	/// Empties the cell. The block is not freed here: Grid hands it on or frees it.
	/// </summary>
	public void Clear() {
		value = 0;
		block = null;
	}

	public void Upgrade() {
		value *= 2;
		merged = true;
		block.Upgrade(value);
	}

	public void UpdateBlock(int x, int y, Grid grid, bool upgrade) {
		block.MoveTo(x, y, grid, upgrade);
	}

	public void SetTheme() {
		block.SetStyle((int)Mathf.Log(value, 2));
	}

	public static bool CanCombine(GridCell a, GridCell b) {
		return !a.IsEmpty() && a.value == b.value;
	}
}
