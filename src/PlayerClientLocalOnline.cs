/*
 * An online local player keeps the last 40 tick inputs in a ring indexed by tick modulo 40, so
 * each tick can resend every input newer than the last state received.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerClientLocalOnline : PlayerClientLocal
{
    private Dictionary<uint, TickInput> inputs = new(40);
    private List<TickInput> inputsToSend = new();
    public PlayerClientLocalOnline(LevelManagerClient manager, byte playerId, string playerName, PlayerSetupData playerSetupData) : base(manager, playerId, playerName, playerSetupData, 0)
    {
        for (uint i = 0; i < 40; i++)
        { inputs[i] = new TickInput(); }
    }

    public override void Tick(int PlayerId)
    {
        ThisTickInput = PlayerInput.GetTickInput();
        inputs[Manager.TickId % 40] = ThisTickInput;
        base.Tick(0);

        inputsToSend.Clear();

        uint lastState = Manager.LastStateReceivedId;
        uint thisTick = Manager.TickId;

        if (lastState >= thisTick)
        {
            inputsToSend.Add(ThisTickInput);
        }
        else
        {
            // Walks back from the current tick. Example: at tick 100 with last state 95, it sends
            // the inputs for ticks 100 down to 96, newest first, and never more than 40.
            for (uint i = thisTick; i > Mathf.Max(lastState, (int)(thisTick - 40)); i--)
            {
                TickInput oldInput = inputs[i % 40];
                inputsToSend.Add(oldInput);
            }
        }

        Manager.Sender.SendInputs(Manager.TickId, inputsToSend.ToArray());
    }
}
