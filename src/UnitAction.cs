/*
 * Base unit action whose lifecycle hooks all do nothing; subclasses override the hooks they need
 * and read the unit through _unit.
 */
using UnityEngine;

public class UnitAction : IAction
{

	protected MovingUnitController _unit;

	public UnitAction()
	{

	}

	public virtual void StartAction()
	{

	}

	public virtual void PauseAction()
	{

	}

	public virtual void ResumeAction()
	{

	}

	public virtual void UpdateAction()
	{
		
	}

	public virtual void InterruptAction()
	{
		
	}

	public virtual void StopAction()
	{
		
	}

	public virtual bool IsFinished()
	{
		// With no override, an action counts as finished at once.
		return true;
	}

	public virtual ActionState GetState()
	{
		// Finished maps to Finished, anything else to InProgress.
		return IsFinished() ? ActionState.Finished : ActionState.InProgress;
	}
}
