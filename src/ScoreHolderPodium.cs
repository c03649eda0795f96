/*
 * Keeps the first instance in the static field across scene loads. A later instance destroys only
 * this component, not its GameObject.
 */
using UnityEngine;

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
            return;
        }
        DontDestroyOnLoad(this);
    }
}
