/// <summary>
/// The game modes; ToString() is the PlayerPrefs key of a mode's medals.
/// </summary>
public enum MultiplayerGameMode
{
    Random,
    Tutorial,
    Special_Snake,
    BallsInTarget,
    Duel,
    Bicolor,
    NoColorMatch,
    Split,
    Royality,
    ChooseYourColor,
    Goalie,
    GoalFootSoccer,
    GoalHeadSoccer,
    SuperChairs,
    Sumo,
    BlackWhite,
    FiftyShades,
    FiftyShadesOfYellow
}
