/*
 * Abstract base for a client object's model, lazily found Ring, velocity and a set of observable
 * properties. Effect components such as FXManager and SpeedStateEffects subscribe to these
 * properties. Burn and UnBurn only set Property_Burn; the reaction happens in its listeners.
 */
using UnityEngine;
using UnityEngine.Rendering;

public abstract class ComponentManagerClient : MonoBehaviour
{
    [Space,Header("Visual")]
    public GameObject model;

    private Ring _ring;

    public byte Id { get; protected set; }

    public Ring Ring
    {
        get
        {
            if (_ring == null)
            {
                // Searched among children only while the cached value is null.
                _ring = GetComponentInChildren<Ring>();
            }
            return _ring;
        }
        set { _ring = value;}
    }

    public Vector3 CurrentVelocity { get; set; }
    public Property<bool> Property_Burn = new Property<bool>();
    public Property<SpeedState> Property_SpeedState = new Property<SpeedState>();
    public PropertyEvent<float> Property_WallCollision = new PropertyEvent<float>();
    public PropertyEvent<float> Property_BallCollision = new PropertyEvent<float>();
    public PropertyEvent Property_InvincibleImpact = new PropertyEvent();
    public PropertyEvent Property_TakeImpact = new PropertyEvent();

    public PropertyEvent Property_StopKicked = new PropertyEvent();
    public PropertyEvent<TransformStruct> Property_Impact = new PropertyEvent<TransformStruct>();

    /// <summary>
    /// The ring is reset first, then the object is reactivated so a disabled instance can be
    /// reused.
    /// </summary>
    public virtual void Reset(bool shield= true)
    {
        Ring.Reset();
        gameObject.SetActive(true);
    }

    public void Burn()
    {
        Property_Burn.Value = true;
    }

    public void UnBurn()
    {
        Property_Burn.Value = false;
    }
}
