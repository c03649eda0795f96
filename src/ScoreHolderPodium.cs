using UnityEngine;

/// <summary>
/// Keeps the first instance alive across scene loads and destroys only the component on later
/// copies.
/// </summary>
public class ScoreHolderPodium : MonoBehaviour
{
    public static ScoreHolderPodium instance;

    protected void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
        // This runs even for a duplicate, so that duplicate's GameObject also stays across scene
        // loads.
        DontDestroyOnLoad(this);
    }
}
