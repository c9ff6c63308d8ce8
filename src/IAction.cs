/// <summary>
/// Defines an action contract that can be paused, resumed, stopped or interrupted, with progress
/// reported as in progress, finished or failed.
/// </summary>
public enum ActionState
{
    InProgress,
    Finished,
    Failed
}

public interface IAction
{
    void StartAction();
    void PauseAction();
    void ResumeAction();
    void StopAction();
    void InterruptAction();
    void UpdateAction();
    bool IsFinished();
    ActionState GetState();
}
