/// <summary>
/// The data of the level in this scene.
/// </summary>
public class LevelDataHolder : SingletonMB<LevelDataHolder>
{
    public LevelData levelData;

    public LevelData GetLevelData()
    {
        return levelData;
    }
}
