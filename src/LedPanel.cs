/*
 * Drives one LED screen material. Awake finds or spawns the screen renderer, sets per-renderer
 * tiling, offset and ratio through a property block, and sets the LED resolution on the panel's
 * material. The displayed render texture can then be swapped and reset, and Glitch runs a timed
 * effect that re-seeds the shader several times. The first panel flagged isMainPanel becomes the
 * static mainPanel and skips the rest of that setup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class LedPanel : MonoBehaviour
{
    public float size = 4f;

    [SerializeField]
    private int materialIndex = 1;
    [SerializeField]
    private float ratio = 4f;
    [SerializeField]
    private float resolution = 137.5f;
    [SerializeField]
    private float closeResolution = 80f;

    [SerializeField]
    private Renderer myRenderer;
    [SerializeField]
    private GameObject ledScreen;
    [SerializeField]
    private Transform ledScreenHolder;

    private Material ledPanelMat;

    [SerializeField]
    private RenderTexture displayRenderTexture;
    [SerializeField]
    private float glitchDuration = .5f;
    [SerializeField]
    private float glitchUpdateSpeed = .1f;

    [SerializeField]
    private Vector2 tiling = new Vector2(1f, 1f);
    [SerializeField]
    private Vector2 offset = new Vector2(0f, 0f);

    private Coroutine glitchRoutine;

    public static LedPanel mainPanel;
    public bool isMainPanel;

    private void Awake()
    {
        // Only the first flagged panel claims mainPanel; later flagged panels go through the
        // normal setup.
        if(mainPanel == null && isMainPanel)
        {
            mainPanel = this;
            return;
        }
        if(myRenderer == null)
        {
            // Without an assigned renderer, a screen is spawned at the holder's pose under this
            // panel's parent with unit local scale.
            GameObject spawned = Instantiate(ledScreen, ledScreenHolder.position, ledScreenHolder.rotation);
            spawned.transform.parent = transform.parent;
            spawned.transform.localScale = Vector3.one;
            myRenderer = spawned.GetComponent<MeshRenderer>();
        }
        
        // A property block sets these values per renderer without creating a new material.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        myRenderer.GetPropertyBlock(block);
        block.SetVector("_Offset", offset);
        block.SetVector("Tiling", tiling);
        block.SetFloat("Ratio", ratio);
        myRenderer.SetPropertyBlock(block);

        // The panel's own instance of its LED material, which shows the render texture at the panel's resolution.
        ledPanelMat = myRenderer.materials[materialIndex];
        SetLedPanelRes(resolution);
    }

    public IEnumerator SetScreenNextFrame()
    {
        yield return null;
        ResetRenderTexture();
    }

    public void ChangeRenderTexture(RenderTexture newRenderTexture)
    {
        ledPanelMat.mainTexture = newRenderTexture;
    }

    public void SetCloseResolution()
    {
        SetLedPanelRes(closeResolution);
    }

    public void SetLedPanelRes(float res)
    {
        ledPanelMat.SetFloat("Resolution", res);
    }

    public void ResetRenderTexture()
    {
        ChangeRenderTexture(displayRenderTexture);
    }

    [ContextMenu("Glitch")]
    public void Glitch()
    {
        // Stops any running glitch so glitches do not stack.
        if (glitchRoutine != null)
        {
            StopCoroutine(glitchRoutine);
        }
        glitchRoutine = StartCoroutine(GlitchCoroutine());
    }

    IEnumerator GlitchCoroutine()
    {

        // Each glitch starts from a random seed and steps it by one per update; with a duration of
        // 0.5 and updates every 0.1, the seed changes about five times before Glitch returns to 0.
        int seed = Random.Range(0, 1337);
        float t = 0f;
        ledPanelMat.SetFloat("Glitch", 1f);
        while(t < glitchDuration)
        {
            ledPanelMat.SetFloat("Seed", seed);
            yield return new WaitForSeconds(glitchUpdateSpeed);
            t += glitchUpdateSpeed;
            seed++;
        }
        ledPanelMat.SetFloat("Glitch", 0f);
    }
    public void Impact()
    {
        Glitch();
    }
}
