using UnityEngine;

/// <summary>
/// The hex grid: rows sqrt(3)*radius apart from the ceiling (2 radii below the rect's top) down,
/// odd rows shifted half a cell to the right, column 0 of an even row at GameConfig.startPosX.
/// </summary>
public class Misc
{
	static float RowHeight
	{
		get { return Mathf.Sqrt(3) * GameConfig.radius; }
	}

	public static Vector3 IndexToPosition(LBRect rect, Index index, float z = 0)
	{
		float x = GameConfig.startPosX + index.col * GameConfig.radius * 2 + (index.row % 2 == 1 ? GameConfig.radius : 0);
		float y = rect.top - GameConfig.radius * 2 - index.row * RowHeight;
		return new Vector3(x, y, z);
	}

	public static Index PositionToIndex(LBRect rect, Vector3 position)
	{
		int row = Mathf.Max(0, Mathf.FloorToInt((rect.top - GameConfig.radius * 2 - position.y) / RowHeight + 0.5f));
		float x = position.x - GameConfig.startPosX - (row % 2 == 1 ? GameConfig.radius : 0);
		int col = Mathf.Clamp(Mathf.FloorToInt(x / (GameConfig.radius * 2) + 0.5f), 0, GameConfig.cols - 1);
		return new Index(row, col);
	}

	/// <summary>
	/// The six cells around index, some of them possibly outside the grid.
	/// </summary>
	public static Index[] GetNeighbours(Index index)
	{
		int r = index.row;
		int c = index.col;
		int shift = r % 2 == 1 ? 1 : 0;
		return new Index[] {
			new Index(r - 1, c - 1 + shift), new Index(r - 1, c + shift),
			new Index(r, c - 1), new Index(r, c + 1),
			new Index(r + 1, c - 1 + shift), new Index(r + 1, c + shift)
		};
	}
}
