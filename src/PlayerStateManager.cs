using UnityEngine;

/// <summary>
/// The state machine of a player object, changed from the states the server sends.
/// </summary>
public class PlayerStateManager
{
    private readonly PlayerStateMachine stateMachine = new PlayerStateMachine();

    public PlayerStateManager(GameObject owner)
    {
    }

    public PlayerStateMachine GetStateMachine()
    {
        return stateMachine;
    }

    public void ChangeState(PlayerState state)
    {
        stateMachine.ChangeState(state);
    }
}
