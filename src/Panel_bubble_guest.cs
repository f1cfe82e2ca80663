using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The opponent's board in small: the same level (setBubble), then each PARKBUBBLE the opponent
/// sends, with the battle board's chain and unlink rules. Its BubbleGrid sits beside it.
/// </summary>
public class Panel_bubble_guest : MonoBehaviour {
	public GameObject bubblePrefab;

	BubbleGrid _grid;
	bool[,] _visited;
	// Top edge at the panel's origin; the panel's own scale makes the board small.
	LBRect boundRect = new LBRect(-GameConfig.cols * GameConfig.radius, 0, GameConfig.cols * GameConfig.radius * 2, 0);

	void Awake() {
		_grid = GetComponent<BubbleGrid>();
		_visited = new bool[GameConfig.rows + 20, GameConfig.cols];
	}

	public void init() {
		// The panel's children are its bubbles.
		foreach (Transform child in transform) {
			Destroy(child.gameObject);
		}
		_grid.Reset();
	}

	public void setBubble(int row, int col, int type) {
		Bubble b = NGUITools.AddChild(gameObject, bubblePrefab).GetComponent<Bubble>();
		b.setImg(type);
		b.gameObject.transform.localPosition = Misc.IndexToPosition(boundRect, new Index(row, col));
		b.name = "bubble_" + row + "_" + col;
		_grid.Set(row, col, b);
	}

	/// <summary>
	/// data is "row,col,type" as the opponent's parkBubble sends it.
	/// </summary>
	public void receiveData(string data) {
		string[] s_data = data.Split(',');
		Index idx = new Index(int.Parse(s_data[0]), int.Parse(s_data[1]));
		setBubble(idx.row, idx.col, int.Parse(s_data[2]));

		List<Index> chain = GetChain(idx);
		if (chain.Count < 3) {
			return;
		}
		foreach (Index cur in chain) {
			Bubble b = _grid.Get(cur);
			// Ice takes the chain hit and stays.
			if (b.isIce) {
				b.removeIce();
			} else {
				remove(cur);
			}
		}
		foreach (Index cur in GetUnlinked()) {
			remove(cur);
		}
	}

	void remove(Index index) {
		_grid.Get(index).removeDelay();
		_grid.Remove(index);
	}

	bool IsIndexValid(Index index) {
		return index.row >= 0 && index.row < GameConfig.rows && index.col >= 0 && index.col < GameConfig.cols;
	}

	void ClearVisitedList() {
		for (int row = 0; row < GameConfig.rows; row++) {
			for (int col = 0; col < GameConfig.cols; col++) {
				_visited[row, col] = false;
			}
		}
	}

	List<Index> GetChain(Index startIndex) {
		Bubble.Type type = _grid.Get(startIndex).type;
		List<Index> res = new List<Index>();
		ClearVisitedList();
		List<Index> q = new List<Index>();
		q.Add(startIndex);
		_visited[startIndex.row, startIndex.col] = true;

		while (q.Count != 0) {
			Index cur = q[0];
			q.RemoveAt(0);
			res.Add(cur);
			foreach (Index nx in Misc.GetNeighbours(cur)) {
				if (IsIndexValid(nx) && !_visited[nx.row, nx.col] && _grid.Get(nx) != null
					&& type != Bubble.Type.None && _grid.Get(nx).type == type) {
					q.Add(nx);
					_visited[nx.row, nx.col] = true;
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Bubbles that no non-thorn path joins to row 0; thorns never fall.
	/// </summary>
	List<Index> GetUnlinked() {
		List<Index> q = new List<Index>();
		ClearVisitedList();
		for (int col = 0; col < GameConfig.cols; col++) {
			if (_grid.Get(0, col) != null && !_grid.Get(0, col).isThorn) {
				q.Add(new Index(0, col));
				_visited[0, col] = true;
			}
		}
		while (q.Count != 0) {
			Index cur = q[0];
			q.RemoveAt(0);
			foreach (Index nx in Misc.GetNeighbours(cur)) {
				if (IsIndexValid(nx) && !_visited[nx.row, nx.col] && _grid.Get(nx) != null && !_grid.Get(nx).isThorn) {
					q.Add(nx);
					_visited[nx.row, nx.col] = true;
				}
			}
		}
		List<Index> res = new List<Index>();
		for (int row = 0; row < GameConfig.rows; row++) {
			for (int col = 0; col < GameConfig.cols; col++) {
				if (_grid.Get(row, col) != null && !_visited[row, col] && !_grid.Get(row, col).isThorn) {
					res.Add(new Index(row, col));
				}
			}
		}
		return res;
	}
}
