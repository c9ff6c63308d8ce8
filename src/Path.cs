using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hexes from the start (index 0, where the unit stands) to the end.
/// </summary>
public class Path
{
	public enum PathType
	{
		NONE,
		MOVE,
		MEELE,
		RANGED
	}

	public PathType _type;
	public List<GameObject> _path;

	public Path(PathType type, List<GameObject> path)
	{
		_type = type;
		_path = path;
	}

	public Path(Path path) : this(path._type, new List<GameObject>(path._path))
	{
	}

	public int GetLength()
	{
		return _path.Count;
	}

	/// Null outside the path.
	public HexagonController Get(int i)
	{
		return i >= 0 && i < _path.Count ? _path[i].GetComponent<HexagonController>() : null;
	}

	public HexagonController LastHex()
	{
		return Get(_path.Count - 1);
	}

	public GameObject Last()
	{
		return _path.Count > 0 ? _path[_path.Count - 1] : null;
	}

	public void RemoveFirst()
	{
		_path.RemoveAt(0);
	}

	public void RemoveLast()
	{
		_path.RemoveAt(_path.Count - 1);
	}

	/// The move cost of every hex left, that is all but the last; a melee path ends on the target,
	/// so the hex before it is not left either.
	public int GetMoveCost()
	{
		int cost = 0;
		for (int i = 0; i < _path.Count - (_type == PathType.MEELE ? 2 : 1); i++)
			cost += Get(i).MoveCost(null);
		return cost;
	}

	/// Turns needed after this one to reach the end with full moves each turn; 0 when the moves
	/// left suffice or for a shot.
	public int CalcNumTurns(MovingUnitController unit)
	{
		int missing = GetMoveCost() - unit.Moves;
		return _type == PathType.RANGED || missing <= 0 ? 0 : (missing + unit.GetMaxMoves() - 1) / unit.GetMaxMoves();
	}
}
