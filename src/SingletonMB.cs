using UnityEngine;

/// <summary>
/// MonoBehaviour singleton: the first instance to wake becomes Instance and runs Initialize; a
/// later one removes itself. Shutdown runs when the registered instance is destroyed.
/// </summary>
public class SingletonMB<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// Falls back to a scene search when asked before the instance has woken.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }

        instance = this as T;
        Initialize();
    }

    protected virtual void Initialize()
    {
    }

    protected virtual void Shutdown()
    {
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            Shutdown();
            instance = null;
        }
    }
}
