/*
 * Switches a set of LED panels between each showing its own render texture and all sharing one
 * texture, and passes impacts on to nearby panels.
 */
using System.Collections.Generic;
using UnityEngine;

public class LedPanelGroup : MonoBehaviour
{
    public enum DisplayMode
    {
        Extended,
        Duplicated
    }

    public byte Id;

    [SerializeField]
    private List<LedPanel> panelsInGroup = new List<LedPanel>();
    [SerializeField]
    private RenderTexture dupliRenderTexture;

    [SerializeField]
    private DisplayMode displayMode;

    public void SetDisplayMode(DisplayMode mode)
    {
        // The serialized displayMode is taken as the current state, so asking for the same mode
        // does nothing.
        if(mode == displayMode)
        {
            return;
        }
        if(mode == DisplayMode.Duplicated)
        {
            foreach (LedPanel panel in panelsInGroup)
            {
                panel.ChangeRenderTexture(dupliRenderTexture);
            }
        }
        else
        {
            foreach (LedPanel panel in panelsInGroup)
            {
                panel.ResetRenderTexture();
            }
        }

        displayMode = mode;
    }

    [ContextMenu("Duplicated")]
    public void SetToDupli()
    {
        SetDisplayMode(DisplayMode.Duplicated);
    }

    [ContextMenu("Extended")]
    public void SetToExtend()
    {
        SetDisplayMode(DisplayMode.Extended);
    }

    public void Impact(Vector3 pos)
    {
        foreach (LedPanel panel in panelsInGroup)
        {
            // A panel glitches when the hit is within 0.6 of its size times the group's X scale,
            // e.g. size 4 at scale 1 gives 2.4 units.
            if((pos - panel.transform.position).magnitude <= panel.size*transform.localScale.x*.6f)
            {
                panel.Glitch();
            }
        }
    }
}
