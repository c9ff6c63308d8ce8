using UnityEngine;

/// <summary>
/// Walks a unit along the path hex by hex, consuming it from the front. Each step pays the move
/// cost of the hex left and enters the next hex through EventController.OnUnitMoved. It ends when
/// the path ends, the moves run out, the unit cannot end on the end hex (someone stands there), or
/// entering a hex says stop.
/// </summary>
public class MoveAction : UnitAction
{
	private const float StepTime = 0.2f;

	private Path _path;
	private string _effectName;
	private FX.Effect _effect;
	private HexagonController _next;
	private Vector3 _from;
	private float _time;
	private bool _interrupted;
	private ActionState _state = ActionState.InProgress;

	public MoveAction(MovingUnitController unit, Path path, string movementEffect = "")
	{
		_unit = unit;
		_path = path;
		_effectName = movementEffect;
	}

	/// The first step can be paid and entered.
	public bool CanMove()
	{
		HexagonController next = _path.Get(1);
		return next && _unit.Moves >= _path.Get(0).MoveCost(null) && next.CanPassThrough(_unit, true);
	}

	public override void StartAction()
	{
		_unit.OnStartMoving();
		if (!string.IsNullOrEmpty(_effectName))
			_effect = FX.Effect.Create(_unit, _effectName, "effect");
	}

	public override void UpdateAction()
	{
		if (_state != ActionState.InProgress)
			return;
		if (!_next)
		{
			// Steps start here, so a path changed meanwhile (a portal jump) is walked from where it is.
			HexagonController next = _path.Get(1);
			if (_interrupted || !next || (_path.GetLength() == 2 && !next.CanEndOn(_unit)) || _unit.Moves < _path.Get(0).MoveCost(null))
			{
				Finish(_interrupted ? ActionState.Failed : ActionState.Finished);
				return;
			}
			_next = next;
			_unit.TurnToDirection(_next.gameObject);
			_from = _unit.transform.position;
			_time = 0;
		}
		_time += Time.deltaTime;
		_unit.transform.position = Vector3.Lerp(_from, _next.GetPosition(), _time / StepTime);
		if (_time < StepTime)
			return;
		HexagonController hex = _next;
		_next = null;
		_unit.MovingTo(hex);
		_unit.Exhaust(_path.Get(0).MoveCost(null));
		_path.RemoveFirst();
		if (EventController.OnUnitMoved(_unit, hex))
			Finish(ActionState.Finished);
	}

	/// Stops at the next hex.
	public override void InterruptAction()
	{
		_interrupted = true;
	}

	/// Stops at once; a unit between hexes goes back to its field.
	public override void StopAction()
	{
		if (_next)
			_unit.transform.position = _unit.Hex.GetPosition();
		_next = null;
		Finish(ActionState.Finished);
	}

	public override bool IsFinished()
	{
		return _state != ActionState.InProgress;
	}

	public override ActionState GetState()
	{
		return _state;
	}

	private void Finish(ActionState state)
	{
		if (_state != ActionState.InProgress)
			return;
		_state = state;
		_unit.OnEndMoving();
		if (_effect)
			_effect.Destroy();
	}
}
