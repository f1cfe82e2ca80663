/// <summary>
/// A cell of the hex grid: row from the ceiling down, column from the left.
/// </summary>
public struct Index
{
	public int row;
	public int col;

	public Index(int row, int col)
	{
		this.row = row;
		this.col = col;
	}
}
