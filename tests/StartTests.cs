/*
 * Runs an offline session for 40 frames of 0.02 s, checks the game is on with two active players,
 * then holds player one's stick right for 25 frames and checks it moved more than a unit while
 * player two stays at (3, 0, 0).
 */
using System.IO;
using Example;
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void OfflineOpeningSpawnsBothPlayersAndAStickMovesPlayerOne()
    {
        Session session = new Session(TextWriter.Null);
        for (int i = 0; i < 40; i++)
        {
            session.Frame(0.02f);
        }

        LevelManagerClient level = LevelManagerClient.Instance;
        Assert.Equal(GameState.GameOn, level.State.Value);
        Assert.Equal(2, level.PlayersItem.Count);
        Assert.All(level.PlayersItem, item => Assert.True(item.gameObject.activeSelf));
        Vector3 before = level.Players[0].PlayerItem.transform.position;

        session.Run("1 move 1 0");
        for (int i = 0; i < 25; i++)
        {
            session.Frame(0.02f);
        }

        Assert.True(level.Players[0].PlayerItem.transform.position.x > before.x + 1f);
        Assert.Equal(new Vector3(3f, 0f, 0f), level.Players[1].PlayerItem.transform.position);
    }
}
