using UnityEngine;

/// <summary>
/// Counts the games played and the tournaments won (in all and per mode), kept in PlayerPrefs.
/// </summary>
public class AchivementsManager : SingletonMB<AchivementsManager>
{
    private const string GamesPlayedKey = "Achievements.GamesPlayed";
    private const string TournamentsWonKey = "Achievements.TournamentsWon";

    protected override void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void IncrementGamePlayed()
    {
        Increment(GamesPlayedKey);
    }

    public void IncrementTournamentWon(MultiplayerGameMode mode)
    {
        Increment(TournamentsWonKey);
        Increment(TournamentsWonKey + "." + mode);
    }

    private static void Increment(string key)
    {
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
    }
}
