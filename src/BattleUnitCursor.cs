/*
 * Drives the per-unit battle cursor. Create spawns the prefab under a unit, sets its colour and
 * animator and initialises it; a human-owned unit also gets an active cursor that follows turn
 * changes. Every frame, Update writes the unit's remaining lives as a fraction into the material
 * and shows the unit count as digit sprites. Colour changes are either instant or faded over time
 * by a coroutine.
 */
using UnityEngine;
using System.Collections;

public class BattleUnitCursor : ProgressBarCursor
{
	public static BattleUnitCursor Create(BattleUnitController unit, Color color)
	{
		GameObject cursorPrefab = UnityHelper.CreatePrefab("cursors/battleUnitCursor/battleUnitCursorPrefab", unit.transform);
		cursorPrefab.transform.localPosition = Vector3.zero;

		BattleUnitCursor cursor = cursorPrefab.GetComponent<BattleUnitCursor>();
		cursor._unit = unit;
		cursor._color = color;
		cursor._animator = cursorPrefab.GetComponent<Animator>();
		cursor.Initialize();
		return cursor;
	}

	BattleUnitController _unit;
	ActiveCursor _activeCursor = null;

	Color _color;

	Animator _animator;

	Transform _countFolder;
	/// <summary>
	/// Three digit sprites, so counts of 1000 or more show as 999.
	/// </summary>
	SpriteRenderer[] _count = new SpriteRenderer[3];

	protected override void Initialize()
	{
		base.Initialize();
		// Applies the starting colour instantly, since no previous colour exists to fade from.
		SetColor(_color, true);

		_countFolder = transform.Find("count");
		_count[0] = _countFolder.GetChild(0).GetComponent<SpriteRenderer>();
		_count[1] = _countFolder.GetChild(1).GetComponent<SpriteRenderer>();
		_count[2] = _countFolder.GetChild(2).GetComponent<SpriteRenderer>();

		_animator.SetTrigger("Show");

		if(_unit.GetOwner().IsHuman())
			_activeCursor = ActiveCursor.Create(_unit);
	}

	public void SetColor(Color color, bool instant = false)
	{
		if(instant)
		{
			_color = color;
			_material.SetColor("_fillColor", _color);
		}
		else
			StartCoroutine(ChangeColor(color));
	}

	private IEnumerator ChangeColor(Color color)
	{
		Color oldColor = _color;
	
		float interval = 0.3f;
		float ratio = 0;
		// Each frame advances the ratio by the frame's share of 0.3 seconds, so at 60 frames per
		// second the fade takes about 18 frames. The final assignment pins the exact colour once
		// the ratio passes 1.
		while(ratio <= 1)
		{
			ratio += Time.deltaTime / interval;
			_material.SetColor("_fillColor", Color.Lerp(oldColor, color, ratio));
			yield return null;
		}

		_color = color;
		_material.SetColor("_fillColor", _color);
	}

	public void NewTurn()
	{
		if(_activeCursor)
			_activeCursor.NewTurn();
	}

	public void EndTurn()
	{
		if(_activeCursor)
			_activeCursor.EndTurn();
	}

	public void Show()
	{
		_animator.SetTrigger("Show");
	}
	
	public void Hide()
	{
		_animator.SetTrigger("Hide");
	}

	int _lastCount = 0;
	private void SetCount(int value)
	{
		// Counts of 0 or 1 hide the digits. _lastCount is updated even then, so returning to an
		// earlier count still redraws it.
		_countFolder.gameObject.SetActive(value > 1);
		if(value > 1 && _lastCount != value)
		{
			string valueStr = Mathf.Min(value, 999).ToString();
			int digitsNum = valueStr.Length;
			float SIZE = value == 11 ? 0.5f : 0.7f;
			// Digits are centred on the cursor. For 250, three digits at 0.7 spacing start at -0.7
			// and sit at -0.7, 0 and 0.7.
			float POS_X = -((digitsNum - 1) * SIZE) * 0.5f;

			int i = 0;
			for(; i < digitsNum; ++i)
			{
				_count[i].sprite = UnityHelper.LoadSprite("icons/numbers/" + valueStr[i]);
				_count[i].gameObject.SetActive(true);
				_count[i].transform.localPosition = new Vector3(POS_X, 0, 0);
				POS_X += SIZE;
			}

			// Hides any digit slots left over from a longer earlier number.
			for(; i < 3; ++i)
			{
				_count[i].gameObject.SetActive(false);
			}
		}
		_lastCount = value;
	}

	void Update()
	{
		if(!_unit)
			return;

		// The lives fraction drives the material's progress fill.
		float progressValue = (float)_unit.GetLives() / _unit.GetMaxLives();
		_material.SetFloat("_progress", progressValue);

		int unitCount = _unit.GetUnitStats()._count;
		SetCount(unitCount);
	}
}
