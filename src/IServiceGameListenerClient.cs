/*
 * Declares every event the game server pushes to a client, grouped by the object or rule they
 * concern: balls, players, spawners, kicks, scoring, votes and level props such as holes, tiles
 * and trap doors. An implementation is handed to IClientGS.SetServiceGameListenerClient, and
 * IClientGS.Update delivers incoming packets to it. Objects are named by byte ids, so each id
 * space holds at most 256 values, and places arrive as Vector3 positions.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The events the game server sends to the client.
/// </summary>
public interface IServiceGameListenerClient
{
    // Ball
    void Ball_Property_UpdateModel(byte ballId, List<BallModifierType> modifiers);

    // Game Manager
    void TeamSetupData(Dictionary<byte, byte> teams);
    /// <summary>
    /// Pairs with IServiceGameClient.TimeSyncRequest, which sends the client's time as a uint; this
    /// reply carries a client time and a server time side by side.
    /// </summary>
    void TimeSyncResponse(uint clientTime, uint serverTime);
    void UpdateIsTieBreaker(bool isTieBreaker, byte[] playersForTieBreak);
    void UpdateState(GameState gameState);
    void PlayPlayerSpawnFx(Vector3 position);
    /// <summary>
    /// The state comes in two forms: a whole GameSnapshot here, or a GameSnapshotDelta through the
    /// next method.
    /// </summary>
    void SendGameState(GameSnapshot gameSnapshot);
    void SendGameStateDelta(GameSnapshotDelta gameSnapshotDelta);

    // Player
    void SpawnPlayer(byte playerID, Vector3 position);
    void PlayerKillEvent(byte ballId, Vector3 position);
    void DodgeBall_UpdateImpact(byte id, Team team);
    void SpikeBall_Retract(byte id);

    // Spawners
    void SpawnerPlayerSpawn(byte spawnerId, byte playerId);
    void SpawnerBallSpawn(byte spawnerId, PreSpawnBallType type, byte ownerId);

    // Inter Kick
    void KickShootEvent(Vector3 position);
    void InterKickEvent(byte id, Vector3 midPoint);
    void PlayerGettingKicked(byte id);
    void ImpactEvent(byte id, bool isPlayer, Vector3 position, float impactAngle);
    void WallCollisionEvent(byte id, bool isPlayer, float force);
    void BallCollisionEvent(byte id, bool isPlayer, float force);
    void InvincibleImpact(byte id, bool isPlayer);
    void TakeImpactEvent(byte id);
    void StopGettingKickedEvent(byte id, bool isPlayer);

    // DralaLio
    void DralaLioEvent_PlayerDie(byte diedId, byte killerId);
    void DralaLioEvent_ScoreCalculated();
    void DralaLioEvent_PlayerEndGameDisable();
    void DralaLioEvent_LeadingPlayer(byte id);
    void DralaLioEvent_ResetRound();
    /// <summary>
    /// Takes an array of ids, so more than one player can be shown as leading at the end.
    /// </summary>
    void DralaLioEvent_ShowWinnerScreen(byte[] leadingPlayersIds);
    void DralaLioEvent_AddScore(byte id, int score);
    void DralaLioEvent_DisplayAddScore(byte id, int scoreAdded);

    // Modifiers
    void DralaLioModifierEvent_AddModifier(ModifierDataType type, byte id);
    void DralaLioModifierEvent_RemoveModifier(ModifierDataType type, byte id);

    // Event LedPanel
    void LedPanelImpact(byte id, Vector3 contactPoint);

    // Button
    void ActionEventData(byte id, EventDataType eventDataType);
    void PlayerActionType(byte id, PlayerActionType actionType);

    // ScoreCalculation
    void UpdateScore(Dictionary<byte, int> scores, UpdateScoreEventType updateScoreEventType);

    // VoteSystem
    void ShowVoteEvent(int[] modesIds);
    /// <summary>
    /// Votes are grouped under the int mode ids that ShowVoteEvent offers, and each list holds byte
    /// ids.
    /// </summary>
    void UpdateVote(Dictionary<int, List<byte>> votesByMode);
    /// <summary>
    /// Carries the same scene name, player list and mode id that MatchInfoHolder.SetMatchInfo
    /// takes.
    /// </summary>
    void NextModeVote(int modeId, string sceneName, List<PlayerMatchInfo> playersInfos, byte winningVote);

    // PlayerModifierCanvas
    void PlayerModifierCanvas_ModifierMessage(byte id, ModifierDataType type, bool gain);

    // PressurePlate
    void ButtonController_UpdateState(byte id, bool pressed);

    // TrapDoor
    void TrapDoor_UpdateState(byte id, bool closed);

    // Hole
    void Hole_AnimateFall(byte Id, bool cameraEvent, bool soundEvent);
    void Hole_GoalHighlight(byte id, bool show);
    void Hole_BlockHole(byte id, bool show);
    void Hole_ShowFlag(byte id, bool show);
    /// <summary>
    /// blinkCount is a byte, so it ranges from 0 to 255 blinks.
    /// </summary>
    void Hole_BlinkHole(byte id, byte blinkCount);

    // TimerExploseBall
    void TimerExploseBall_Start(byte id);
    void TimerExploseBall_Blink(byte id);
    void TimerExploseBall_Explosion(byte id, Vector3 position);

    // Tiles
    void Tile_StartFalling(byte Id);
    void Tile_Fell(byte Id);

    // Sumo
    void Sumo_PlayPlayerFallFx(Vector3 position);

    // HotPotato
    void HotPotato_StartNewStrikeTimer(float delay);
    void HotPotato_StrikeAndDelayDeath(byte id);
    void HotPotato_HandleToClosestPlayer(Vector3 position, byte id);
    void HotPotato_AddModifier(byte id);
    void HotPotato_RemoveModifier(byte id);
    void HotPotato_ShowGhost(byte id);
    void HotPotato_HideGhost();

    // LED Panel
    void LedPanel_ExtraTime();
    void LedPanel_RainbowBall();
    void LedPanel_GoldenGoal();

    // Tutorial Actions
    void ValidateTutoRoll(byte id);
    void ValidateTutoKick(byte id);
    void StartTutoFight();

    // Idol
    void Idol_Droped(byte id);
    void Idol_Picked_Up(byte id);
}
