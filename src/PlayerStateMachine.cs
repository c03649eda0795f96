using System;

/// <summary>
/// A player's current and previous state; OnStateChange is raised when the state changes.
/// </summary>
public class PlayerStateMachine
{
    public event Action OnStateChange;

    public PlayerState CurrentState { get; private set; }
    public PlayerState PreviousState { get; private set; }

    /// <summary>
    /// The same state again changes nothing, so a state sent with every snapshot is raised once.
    /// </summary>
    public void ChangeState(PlayerState state)
    {
        if (state == CurrentState)
        {
            return;
        }

        PreviousState = CurrentState;
        CurrentState = state;
        OnStateChange?.Invoke();
    }
}
