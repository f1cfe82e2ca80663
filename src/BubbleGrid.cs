using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The bubbles parked in the hex grid, by row and column.
/// </summary>
public class BubbleGrid : MonoBehaviour
{
	Bubble[,] _bubbles = new Bubble[GameConfig.rows + 20, GameConfig.cols];
	Dictionary<Bubble, int> _bombStart = new Dictionary<Bubble, int>();

	public Bubble Get(int row, int col)
	{
		if (row < 0 || row >= _bubbles.GetLength(0) || col < 0 || col >= GameConfig.cols)
		{
			return null;
		}
		Bubble b = _bubbles[row, col];
		return b == null ? null : b;
	}

	public Bubble Get(Index index)
	{
		return Get(index.row, index.col);
	}

	public void Set(int row, int col, Bubble b)
	{
		_bubbles[row, col] = b;
		if (b != null && b.isBomb && !_bombStart.ContainsKey(b))
		{
			_bombStart[b] = b.bombCount;
		}
	}

	public void Set(Index index, Bubble b)
	{
		Set(index.row, index.col, b);
	}

	public void Remove(Index index)
	{
		_bubbles[index.row, index.col] = null;
	}

	public void Reset()
	{
		_bubbles = new Bubble[GameConfig.rows + 20, GameConfig.cols];
		_bombStart.Clear();
	}

	/// <summary>
	/// Moves every bubble to its cell under a new ceiling.
	/// </summary>
	public void Recalculate(LBRect rect)
	{
		foreach (Index idx in Cells())
		{
			Get(idx).transform.localPosition = Misc.IndexToPosition(rect, idx, 0);
		}
	}

	/// <summary>
	/// The plain colours (Color1 to Color8) on the board.
	/// </summary>
	public List<Bubble.Type> GetAllUniqueTypes()
	{
		List<Bubble.Type> types = new List<Bubble.Type>();
		foreach (Index idx in Cells())
		{
			Bubble.Type t = Get(idx).type;
			if (t >= Bubble.Type.Color1 && t <= Bubble.Type.Color8 && !types.Contains(t))
			{
				types.Add(t);
			}
		}
		return types;
	}

	public bool checkMatch(Bubble.Type type)
	{
		return GetAllUniqueTypes().Contains(type);
	}

	/// <summary>
	/// Bubbles still to clear: every bubble but the thorns, which never fall.
	/// </summary>
	public int InvalidBubbleCount
	{
		get
		{
			int count = 0;
			foreach (Index idx in Cells())
			{
				if (!Get(idx).isThorn)
				{
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// A neighbour of a plain colour that the slime at index spreads into, or null.
	/// </summary>
	public Bubble getSlimeBubble(Index index)
	{
		List<Bubble> list = new List<Bubble>();
		foreach (Index n in Misc.GetNeighbours(index))
		{
			Bubble b = Get(n);
			if (b != null && b.type >= Bubble.Type.Color1 && b.type <= Bubble.Type.Color8 && !b.isBomb && !b.isIce)
			{
				list.Add(b);
			}
		}
		return list.Count == 0 ? null : list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// A continue after a bomb went off: every bomb left counts down from its start again.
	/// </summary>
	public void addBombCount()
	{
		foreach (Index idx in Cells())
		{
			Bubble b = Get(idx);
			if (b.isBomb && _bombStart.ContainsKey(b))
			{
				b.bombCount = _bombStart[b];
				b.bombTxt.text = b.bombCount + "";
			}
		}
	}

	IEnumerable<Index> Cells()
	{
		for (int i = 0; i < _bubbles.GetLength(0); i++)
		{
			for (int j = 0; j < GameConfig.cols; j++)
			{
				if (Get(i, j) != null)
				{
					yield return new Index(i, j);
				}
			}
		}
	}
}
