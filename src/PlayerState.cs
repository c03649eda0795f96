/// <summary>
/// A player's state, sent by the server in PlayerItemState. Some scripts name a state differently;
/// those names are aliases of the same value.
/// </summary>
public enum PlayerState
{
    Standing,
    Moving,
    Aim,
    Charge,
    Dash,
    Kick,
    Rolling,
    Stun,
    Recovering,
    Fall,
    Freeze,
    Death,
    Respawn,
    GettingKicked,
    Chassed,
    Invincible,
    RagDolled,
    KORecovery,
    KORecoveryFall,
    Shocked,
    Teleporting,
    WaitingForKickReply,
    IMMOBILE,
    HIT,

    Idle = Standing,
    Idling = Standing,
    ChargingShot = Charge,
    Kicking = Charge,
    Dashing = Dash,
    Stunned = Stun,
    Freezed = Freeze,
    Dead = Death,
    DecayDeath = Death,
    Respawning = Respawn
}
