using System;

/// <summary>
/// Flags: a mode may end on its score limit, on its timer, or on either.
/// </summary>
[Flags]
public enum EndCondition
{
    None = 0,
    ScoreLimit = 1,
    TimeRunsOut = 2
}
