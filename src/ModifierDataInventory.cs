/*
 * Serves the inspector-filled modifierDatas list as a dictionary keyed by each entry's Type,
 * rebuilt on read whenever the list's count differs from the count last indexed; the singleton
 * object survives scene loads.
 */
using DralaLio.Modifiers;
using System.Collections.Generic;

/// <summary>
/// Every modifier's data, looked up by its type.
/// </summary>
public class ModifierDataInventory : SingletonMB<ModifierDataInventory>
{
    public List<ModifierData> modifierDatas = new List<ModifierData>();

    private readonly Dictionary<ModifierDataType, ModifierData> modifiersPerType = new Dictionary<ModifierDataType, ModifierData>();
    /// <summary>
    /// Starting at -1 forces the first read to build, even for an empty list.
    /// </summary>
    private int indexedCount = -1;

    /// <summary>
    /// Built from modifierDatas, again whenever that list's length has changed.
    /// </summary>
    public Dictionary<ModifierDataType, ModifierData> ModifiersPerType
    {
        get
        {
            if (indexedCount != modifierDatas.Count)
            {
                modifiersPerType.Clear();
                foreach (ModifierData data in modifierDatas)
                {
                    if (data != null)
                    {
                        // Null entries are skipped; on a duplicate Type, the later entry wins.
                        modifiersPerType[data.Type] = data;
                    }
                }
                indexedCount = modifierDatas.Count;
            }
            return modifiersPerType;
        }
    }

    protected override void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }
}
