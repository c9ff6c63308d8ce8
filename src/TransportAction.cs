/*
 * A timed action that moves a unit from one hex to another. UpdateAction adds up frame time and
 * calls Transport once the time passes the delay, and a delay of zero or less transports inside
 * the constructor. Transport spends the source hex's move cost, drops the first path node, merges
 * into a friendly army that can absorb the unit or otherwise raises the unit-moved event, then
 * finishes. StopAction finishes without transporting.
 */
using UnityEngine;

public class TransportAction : UnitAction
{
	private WorldUIController _ui;
	private HexagonController _source;
	private HexagonController _target;
	private ActionState _state;
	private float _delay;
	private float _time;

	public TransportAction(WorldUIController ui, MovingUnitController unit,
	                       HexagonController source, HexagonController target,
	                       float delay = 0)
	{
		this._ui = ui;
		this._unit = unit;
		this._delay = delay;
		this._source = source;
		this._target = target;
		this._state = ActionState.InProgress;
		this._time = 0;

		if (_delay <= 0)
			this.Transport ();
	}

	public override ActionState GetState ()
	{
		return _state;
	}

	public override void StopAction ()
	{
		_state = ActionState.Finished;
	}
	
	public override bool IsFinished ()
	{
		return _state == ActionState.Finished;
	}

	public override void UpdateAction ()
	{
		// The Finished check keeps Transport from running more than once.
		if (this._state == ActionState.Finished)
			return;

		_time += Time.deltaTime;
		// For example, a delay of 1.1 at 60 frames per second transports after about 67 frames.
		if (_time > _delay)
			this.Transport ();
	}

	private void Transport ()
	{
		ArmyController unit = _unit as ArmyController;

		unit.Exhaust (_source.MoveCost (null));
		if (unit.SelectedPath != null)
			unit.SelectedPath.RemoveFirst ();

		ArmyController targetArmy = _target.OccupiedBy as ArmyController;

		if (targetArmy)
		{
			if (targetArmy.GetOwner () == unit.GetOwner ())
			{
				// A friendly army that cannot absorb the unit leaves it where it is, yet the
				// action still finishes.
				if (targetArmy.CanAbsorb (unit))
					targetArmy.AbsorbArmy (unit);
			}
			else
			{
				EventController.OnUnitMoved (_unit, _target, true);
			}
		}
		else
		{
			EventController.OnUnitMoved(_unit, _target, true);
			// The camera follows only a human's unit moving onto an empty target.
			if (unit.GetOwner().IsHuman()) 
				CameraController.GetCamera().Move(_target.transform.position);
		}
		this._state = ActionState.Finished;
	}
}
