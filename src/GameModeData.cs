using UnityEngine;

/// <summary>
/// What every game mode shows on its postcard.
/// </summary>
public abstract class GameModeData : ScriptableObject
{
    public Sprite illustration;
}
