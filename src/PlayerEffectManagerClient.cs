/*
 * Turns a bitmask of active player effects into start and stop calls. SetState compares each
 * effect's bit with the last known value and acts only on changes. It sets the freeze, invincible
 * or burn properties that other components listen to, or shakes the camera when Huge starts. Init
 * must run first, because it caches the enum values that SetState walks through.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MoreMountains.Feedbacks;

public class PlayerEffectManagerClient : MonoBehaviour
{
    private PlayerItemClient playerItem;

    private Dictionary<PlayerEffect, bool> effects = new();

    private PlayerEffect[] effectsTypes;

    public Property<bool> Property_Invincible = new();
    public Property<bool> Property_Freeze = new();

    public void Init(PlayerItemClient playerItem)
    {
        this.playerItem = playerItem;
        effectsTypes = System.Enum.GetValues(typeof(PlayerEffect)).Cast<PlayerEffect>().ToArray();
    }

    public void SetState(byte bitmask)
    {
        for (int i = 0; i < effectsTypes.Length; i++)
        {
            var effect = effectsTypes[i];

            // An effect not seen before counts as inactive, so a clear bit on the first call
            // triggers nothing.
            bool wasActive = effects.TryGetValue(effect, out bool state) && state;
            // Each effect's enum value is its bit index. For example, an effect with value 2 tests
            // mask 4 (1 << 2).
            bool isActive = (bitmask & (1 << ((byte)effect))) != 0;

            if (wasActive != isActive)
            {
                effects[effect] = isActive;

                if (isActive)
                {
                    StartEffect(effect);
                }
                else
                {
                    StopEffect(effect);
                }
            }
        }
    }

    void StartEffect(PlayerEffect effect)
    {
        switch (effect)
        {
            case PlayerEffect.Freeze:
                Property_Freeze.Value = true;
                break;
            case PlayerEffect.Burn:
                playerItem.Property_Burn.Value = true;
                break;
            // Huge only shakes the camera when it starts; StopEffect has no case for it.
            case PlayerEffect.Huge:
                var data = SingletonMB<GameType>.Instance.gameGeneralData;
                MMCameraShakeEvent.Trigger(data.shakeOnStunDuration, data.shakeOnStunAmplitude, data.shakeOnStunFrequency, false, 0);
                break;
            case PlayerEffect.Invincible:
                Property_Invincible.Value = true;
                break;
        }
    }

    void StopEffect(PlayerEffect effect)
    {
        switch (effect)
        {
            case PlayerEffect.Freeze:
                Property_Freeze.Value = false;
                break;
            case PlayerEffect.Burn:
                playerItem.Property_Burn.Value = false;
                break;
            case PlayerEffect.Invincible:
                Property_Invincible.Value = false;
                break;
        }
    }
}
