using Rewired;
using UnityEngine;

/// <summary>
/// Reads one local device, the Rewired player of the input id, every frame and gives the input of
/// each tick. A press seen between two ticks counts for the next tick even if already released.
/// Id -1 has no device and gives no input.
/// </summary>
public class PlayerInput
{
    private const string MoveHorizontalAction = "Move Horizontal";
    private const string MoveVerticalAction = "Move Vertical";
    private const string KickAction = "Player Kick";
    private const string RollAction = "Player Roll";
    private const string ThirdAction = "3rdOption";

    private readonly int inputId;

    private Vector2 move;
    private bool kickHeld, rollHeld, thirdHeld;
    private bool kickPressed, rollPressed, thirdPressed;

    public PlayerInput(int inputId)
    {
        this.inputId = inputId;
    }

    public int GetId()
    {
        return inputId;
    }

    public void Update()
    {
        Player player = inputId < 0 ? null : ReInput.players.GetPlayer(inputId);
        if (player == null)
        {
            return;
        }

        move = new Vector2(player.GetAxis(MoveHorizontalAction), player.GetAxis(MoveVerticalAction));
        if (move.sqrMagnitude > 1f)
        {
            move = move.normalized;
        }

        kickHeld = player.GetButton(KickAction);
        rollHeld = player.GetButton(RollAction);
        thirdHeld = player.GetButton(ThirdAction);
        kickPressed |= player.GetButtonDown(KickAction);
        rollPressed |= player.GetButtonDown(RollAction);
        thirdPressed |= player.GetButtonDown(ThirdAction);
    }

    /// <summary>
    /// Each call is a new value; the presses it reports are then cleared.
    /// </summary>
    public TickInput GetTickInput()
    {
        TickInput input = new TickInput
        {
            Move = move,
            KickDown = kickHeld || kickPressed,
            RollDown = rollHeld || rollPressed,
            ThirdDown = thirdHeld || thirdPressed
        };
        kickPressed = rollPressed = thirdPressed = false;
        return input;
    }
}
