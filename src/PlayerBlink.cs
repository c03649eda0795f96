/*
 * Flashes the player's body by raising the _BlinkIntensity shader value on its material and
 * scheduling BlinkOff with Invoke to lower it again. One overload also swaps _BlinkColor for the
 * flash and keeps the previous colour for BlinkOff to restore. Init must come first, since every
 * call reaches the material through the player item.
 */
using UnityEngine;

public class PlayerBlink : MonoBehaviour
{
    [SerializeField] private float blinkDuration = .1f;
    [SerializeField] private float delay = .1f;
    [SerializeField] private Color defaultColor = Color.white;
    [SerializeField] private float gettingKickedBlinkDuration;

    PlayerItemClient _playerItem;

    public void Init(PlayerItemClient playerItem)
    {
        this._playerItem = playerItem;

        BlinkOff();

        _playerItem.StateManager.GetStateMachine().OnStateChange += OnStateChange;

    }

    private void Update()
    {
    }

    private Material GetBodyMaterial()
    {
        // Reading Renderer.material gives this renderer its own material instance, so a blink
        // changes only this body.
        return _playerItem.GetPlayerSkin().bodyRenderer.material;
    }

    public void BlinkOn()
    {
        Debug.Log("blink");

        var material = GetBodyMaterial();

        if (material == null) { return; }

        material.SetFloat("_BlinkIntensity", 1);
        // Invoke finds BlinkOff by its name string, so renaming that method breaks the timed reset
        // without any compile error.
        Invoke("BlinkOff", blinkDuration);
    }

    public void BlinkOn(float duration)
    {
        var material = GetBodyMaterial();
        if (material == null) { return; }

        material.SetFloat("_BlinkIntensity", 1);
        Invoke("BlinkOff", duration);
    }

    public void BlinkOn(Color blinkColor, float duration)
    {
        var material = GetBodyMaterial();
        if (material == null) { return; }

        // The current blink colour is saved in defaultColor so that BlinkOff can put it back.
        defaultColor = material.GetColor("_BlinkColor");
        material.SetColor("_BlinkColor", blinkColor);
        material.SetFloat("_BlinkIntensity", 1);
        Invoke("BlinkOff", duration);
    }

    public void BlinkDelay()
    {
        Invoke("BlinkOn", delay);
    }

    void BlinkOff()
    {
        var material = GetBodyMaterial();
        if (material != null)
        {
            material.SetFloat("_BlinkIntensity", 0);
            material.SetColor("_BlinkColor", defaultColor);
        }
    }

    private void OnStateChange()
    {
    }
}
