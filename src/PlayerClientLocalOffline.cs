/*
 * An offline local player reads this tick's input, ticks its item, then sends that single input
 * with the tick id and the id of the last state received.
 */
using UnityEngine;

public class PlayerClientLocalOffline : PlayerClientLocal
{
    public PlayerClientLocalOffline(LevelManagerClient manager, byte playerId, string playerName, PlayerSetupData playerSetupData, int inputId) : base(manager, playerId, playerName, playerSetupData, inputId)
    {
    }

    public override void Tick(int PlayerId)
    {
        ThisTickInput = PlayerInput.GetTickInput();
        base.Tick(0);
        Manager.Sender.SendInputs(Manager.TickId, this.PlayerId, ThisTickInput, Manager.LastStateReceivedId);
    }
}
