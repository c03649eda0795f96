/// <summary>
/// The room's state, sent by the server; InitLevel is the first.
/// </summary>
public enum GameState
{
    InitLevel,
    SpawnClientPlayers,
    IntroCinematic,
    PostCardIn,
    PostCardOut,
    GameDescription,
    TeamSelectionLobby,
    HostWaitingInput,
    Controls,
    GameStart,
    StartGame,
    GameOn,
    ArenaChange,
    MatchOver,
    LevelChangeCountdown,
    WaitingPressToLeaveRound,
    WaitingPressToLeaveEndScreen
}
