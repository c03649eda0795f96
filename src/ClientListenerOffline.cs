/*
 * Receives game events through the IServiceGameListenerClient callbacks and passes each one
 * straight to the LevelManagerClient given at construction, so any handling of match state,
 * spawning, impacts, scoring, voting and mode-specific events takes place there. Nothing is
 * stored, filtered, validated or reordered here. Each callback forwards once and synchronously, so
 * events reach the level manager in the order the callbacks are invoked. Apart from parameter
 * names and member order it is identical to ClientListenerOnline, so a change to the interface or
 * to LevelManagerClient has to be made in both listeners.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClientListenerOffline : IServiceGameListenerClient
{
    /// <summary>
    /// Set once by the constructor and never replaced; nothing checks it for null, so a null
    /// manager makes every callback throw NullReferenceException.
    /// </summary>
    LevelManagerClient levelManagerClient;

    public ClientListenerOffline(LevelManagerClient levelManagerClient)
    {
        this.levelManagerClient = levelManagerClient;
    }

    #region Ball

    /// <summary>
    /// The modifier list is handed over as the same List instance, not a copy; a null or empty list
    /// is not caught here and reaches the level manager as is.
    /// </summary>
    public void Ball_Property_UpdateModel(byte ballId, List<BallModifierType> modifiers)
    {
        levelManagerClient.Ball_Property_UpdateModel(ballId, modifiers);
    }

    #endregion

    #region Game Manager
    public void TeamSetupData(Dictionary<byte, byte> teams)
    {
        levelManagerClient.TeamSetupData(teams);
    }
    /// <summary>
    /// Unlike most callbacks, this one does not call a LevelManagerClient method: both raw clock
    /// values go to the Sync method of its TimeData member, with no conversion.
    /// </summary>
    public void TimeSyncResponse(uint clientTime, uint serverTime)
    {
        levelManagerClient.TimeData.Sync(clientTime, serverTime);
    }
    /// <summary>
    /// The callback is named UpdateIsTieBreaker but calls SetTieBreak; the player array is
    /// forwarded even when isTieBreaker is false.
    /// </summary>
    public void UpdateIsTieBreaker(bool isTieBreaker, byte[] playersForTieBreak)
    {
        levelManagerClient.SetTieBreak(isTieBreaker, playersForTieBreak);
    }
    /// <summary>
    /// The new state is written through the Value property of the level manager's State member
    /// rather than passed to a method.
    /// </summary>
    public void UpdateState(GameState gameState)
    {
        levelManagerClient.State.Value = gameState;
    }
    /// <summary>
    /// Vector3 is a struct, so the level manager gets its own copy of the position, unlike the
    /// arrays, lists and dictionaries that other callbacks share by reference.
    /// </summary>
    public void PlayPlayerSpawnFx(Vector3 position)
    {
        levelManagerClient.PlayPlayerSpawnFx(position);
    }
    /// <summary>
    /// Full snapshots and the deltas of the next callback arrive through separate methods; this
    /// layer does not combine or reorder them.
    /// </summary>
    public void SendGameState(GameSnapshot gameSnapshot)
    {
        levelManagerClient.SendGameState(gameSnapshot);
    }

    public void SendGameStateDelta(GameSnapshotDelta gameSnapshotDelta)
    {
        levelManagerClient.SendGameStateDelta(gameSnapshotDelta);

    }

    #endregion
    #region Player

    /// <summary>
    /// The third SpawnPlayer argument is fixed to false, so every spawn arriving through this
    /// callback uses that setting and the caller has no way to change it.
    /// </summary>
    public void SpawnPlayer(byte playerID, Vector3 position)
    {
        levelManagerClient.SpawnPlayer(playerID, position, false);
    }

    public void PlayerKillEvent(byte ballId, Vector3 position)
    {
        levelManagerClient.PlayerKillEvent(ballId, position);
    }

    public void DodgeBall_UpdateImpact(byte id, Team team)
    {
        levelManagerClient.DodgeBall_UpdateImpact(id, team);
    }

    public void SpikeBall_Retract(byte id)
    {
        levelManagerClient.SpikeBall_Retract(id);
    }

    #endregion

    #region Spawners

    public void SpawnerPlayerSpawn(byte spawnerId, byte playerId)
    {
        levelManagerClient.SpawnerPlayerSpawn(spawnerId, playerId);
    }

    /// <summary>
    /// Here the first parameter is named id, while ClientListenerOnline calls it spawnerId; both
    /// forward it as the first argument, followed by the ball type and the owner id.
    /// </summary>
    public void SpawnerBallSpawn(byte id, PreSpawnBallType type, byte ownerId)
    {
        levelManagerClient.SpawnerBallSpawn(id, type, ownerId);
    }

    #endregion

    #region Inter Kick

    public void KickShootEvent(Vector3 position)
    {
        levelManagerClient.KickShootEvent(position);
    }

    public void InterKickEvent(byte id, Vector3 midPoint)
    {
        levelManagerClient.InterKickEvent(id, midPoint);
    }

    public void PlayerGettingKicked(byte id)
    {
        levelManagerClient.PlayerGettingKicked(id);
    }

    /// <summary>
    /// The four values go through in the same order; impactAngle is a float passed on without any
    /// range check or unit conversion.
    /// </summary>
    public void ImpactEvent(byte id, bool isPlayer, Vector3 position, float impactAngle)
    {
        levelManagerClient.ImpactEvent(id, isPlayer, position, impactAngle);
    }

    public void WallCollisionEvent(byte id, bool isPlayer, float force)
    {
        levelManagerClient.WallCollisionEvent(id, isPlayer, force);
    }

    public void BallCollisionEvent(byte id, bool isPlayer, float force)
    {
        levelManagerClient.BallCollisionEvent(id, isPlayer, force);
    }

    public void InvincibleImpact(byte id, bool isPlayer)
    {
        levelManagerClient.InvincibleImpact(id, isPlayer);
    }

    public void TakeImpactEvent(byte id)
    {
        levelManagerClient.TakeImpactEvent(id);
    }

    public void StopGettingKickedEvent(byte id, bool isPlayer)
    {
        levelManagerClient.StopGettingKickedEvent(id, isPlayer);
    }

    #endregion Inter Kick

    #region DralaLio
    public void DralaLioEvent_PlayerDie(byte diedId, byte killerId)
    {
        levelManagerClient.DralaLioEvent_PlayerDie(diedId, killerId);
    }

    public void DralaLioEvent_ScoreCalculated()
    {
        levelManagerClient.DralaLioEvent_ScoreCalculated();
    }
    public void DralaLioEvent_PlayerEndGameDisable()
    {
        levelManagerClient.DralaLioEvent_PlayerEndGameDisable();
    }
    public void DralaLioEvent_LeadingPlayer(byte id)
    {
        levelManagerClient.DralaLioEvent_LeadingPlayer(id);
    }
    public void DralaLioEvent_ResetRound()
    {
        levelManagerClient.DralaLioEvent_ResetRound();
    }

    /// <summary>
    /// The array of leading player ids is forwarded without copying or checking its length, so an
    /// empty or null array reaches the level manager unchanged.
    /// </summary>
    public void DralaLioEvent_ShowWinnerScreen(byte[] leadingPlayersIds)
    {
        levelManagerClient.DralaLioEvent_ShowWinnerScreen(leadingPlayersIds);
    }

    public void DralaLioEvent_AddScore(byte id, int score)
    {
        levelManagerClient.DralaLioEvent_AddScore(id, score);
    }

    public void DralaLioEvent_DisplayAddScore(byte id, int scoreAdded)
    {
        levelManagerClient.DralaLioEvent_DisplayAddScore(id, scoreAdded);
    }

    #endregion

    #region Modifiers

    public void DralaLioModifierEvent_AddModifier(ModifierDataType type,byte id)
    {
        levelManagerClient.DralaLioModifierEvent_AddModifier(type, id);
    }

    public void DralaLioModifierEvent_RemoveModifier(ModifierDataType type, byte id)
    {
        levelManagerClient.DralaLioModifierEvent_RemoveModifier(type, id);
    }

    #endregion

    #region Event LedPanel

    public void LedPanelImpact(byte id,Vector3 contactPoint)
    {
        levelManagerClient.LedPanelImpact(id, contactPoint);
    }

    #endregion


    #region Button
    public void ActionEventData(byte id, EventDataType eventDataType)
    {
        levelManagerClient.ActionEventData(id, eventDataType);
    }

    public void PlayerActionType(byte id, PlayerActionType actionType)
    {
        levelManagerClient.PlayerActionType(id, actionType);
    }

    #endregion

    #region ScoreCalculation

    /// <summary>
    /// The score dictionary maps byte ids to int scores and is shared by reference; the event type
    /// travels with it unchanged.
    /// </summary>
    public void UpdateScore(Dictionary<byte,int> scores, UpdateScoreEventType updateScoreEventType)
    {
        levelManagerClient.UpdateScore(scores, updateScoreEventType);
    }

    #endregion

    #region VoteSystem
    public void ShowVoteEvent(int[] modesIds)
    {
        levelManagerClient.ShowVoteEvent(modesIds);
    }
    /// <summary>
    /// Neither the dictionary nor the lists of byte ids inside it are copied, so later changes made
    /// by the caller show through.
    /// </summary>
    public void UpdateVote(Dictionary<int, List<byte>> votesByMode)
    {
        levelManagerClient.UpdateVote(votesByMode);
    }

    /// <summary>
    /// All four values keep their order; the scene name and the player info list are not checked
    /// for null here.
    /// </summary>
    public void NextModeVote(int modeId, string sceneName, List<PlayerMatchInfo> playersInfos, byte winningVote)
    {
        levelManagerClient.NextModeVote(modeId,sceneName, playersInfos,winningVote);
    }
    #endregion

    #region PlayerModifierCanvas
    public void PlayerModifierCanvas_ModifierMessage(byte id, ModifierDataType type, bool gain)
    {
        levelManagerClient.PlayerModifierCanvas_ModifierMessage(id, type, gain);
    }
    #endregion

    #region PressurePlate

    /// <summary>
    /// The callback name ButtonController_UpdateState differs from the level manager method
    /// ButtonControllerState, so a search for one name misses the other.
    /// </summary>
    public void ButtonController_UpdateState(byte id, bool pressed)
    {
        levelManagerClient.ButtonControllerState(id, pressed);
    }

    #endregion PressurePlate

    #region TrapDoor
    public void TrapDoor_UpdateState(byte id, bool closed)
    {
        levelManagerClient.TrapDoor_UpdateState(id, closed);
    }
    #endregion TrapDoor

    #region Hole

    public void Hole_AnimateFall(byte Id, bool cameraEvent, bool soundEvent)
    {
        levelManagerClient.Hole_AnimateFall(Id, cameraEvent, soundEvent);
    }

    public void Hole_GoalHighlight(byte id, bool show)
    {
        levelManagerClient.Hole_GoalHighlight(id, show);
    }

    public void Hole_BlockHole(byte id, bool show)
    {
        levelManagerClient.Hole_BlockHole(id, show);
    }

    public void Hole_ShowFlag(byte id, bool show)
    {
        levelManagerClient.Hole_ShowFlag(id, show);
    }

    public void Hole_BlinkHole(byte id, byte blinkCount)
    {
        levelManagerClient.Hole_BlinkHole(id, blinkCount);
    }

    #endregion Hole

    #region TimerExploseBall

    public void TimerExploseBall_Start(byte id)
    {
        levelManagerClient.TimerExploseBall_Start(id);
    }

    public void TimerExploseBall_Blink(byte id)
    {
        levelManagerClient.TimerExploseBall_Blink(id);
    }

    public void TimerExploseBall_Explosion(byte id, Vector3 position)
    {
        levelManagerClient.TimerExploseBall_Explosion(id,position);
    }

    #endregion TimerExploseBall

    #region Tiles
    public void Tile_StartFalling(byte Id)
    {
        levelManagerClient.Tile_StartFalling(Id);
    }

    public void Tile_Fell(byte Id)
    {
        levelManagerClient.Tile_Fell(Id);
    }
    #endregion Tiles

    #region Sumo
    public void Sumo_PlayPlayerFallFx(Vector3 position)
    {
        levelManagerClient.Sumo_PlayPlayerFallFx(position);
    }
    #endregion

    #region HotPotato
    public void HotPotato_StartNewStrikeTimer(float delay)
    {
        levelManagerClient.HotPotato_StartNewStrikeTimer(delay);
    }
    public void HotPotato_StrikeAndDelayDeath(byte id)
    {
        levelManagerClient.HotPotato_StrikeAndDelayDeath(id);
    }

    public void HotPotato_HandleToClosestPlayer(Vector3 position, byte id)
    {
        levelManagerClient.HotPotato_HandleToClosestPlayer(position, id);
    }
 
    public void HotPotato_AddModifier(byte id)
    {
        levelManagerClient.HotPotato_AddModifier(id);
    }
    public void HotPotato_RemoveModifier(byte id)
    {
        levelManagerClient.HotPotato_RemoveModifier(id);
    }

    public void HotPotato_ShowGhost(byte id)
    {
        levelManagerClient.HotPotato_ShowGhost(id);
    }

    public void HotPotato_HideGhost()
    {
        levelManagerClient.HotPotato_HideGhost();
    }
    #endregion

    #region LED Panel
    /// <summary>
    /// The LED panel triggers take no arguments; each call forwards one trigger, and repeated calls
    /// are all passed on.
    /// </summary>
    public void LedPanel_ExtraTime()
    {
        levelManagerClient.LedPanel_ExtraTime();
    }

    public void LedPanel_RainbowBall()
    {
        levelManagerClient.LedPanel_RainbowBall();
    }

    public void LedPanel_GoldenGoal()
    {
        levelManagerClient.LedPanel_GoldenGoal();
    }

    #endregion
    #region Tutorial Actions
    public void ValidateTutoRoll(byte id)
    {
        levelManagerClient.ValidateTutoRoll(id);
    }

    public void ValidateTutoKick(byte id)
    {
        levelManagerClient.ValidateTutoKick(id);
    }

    public void StartTutoFight()
    {
        levelManagerClient.StartTutoFight();
    }
    #endregion

    #region Idol
    /// <summary>
    /// The names Idol_Droped and Idol_Picked_Up match the level manager methods exactly: renaming
    /// the interface method means renaming it in both listeners, and renaming the level manager
    /// method means updating both calls.
    /// </summary>
    public void Idol_Droped(byte id)
    {
        levelManagerClient.Idol_Droped(id);
    }

    public void Idol_Picked_Up(byte id)
    {
        levelManagerClient.Idol_Picked_Up(id);
    }
    #endregion
}
