/*
 * Routes impacts to LED panel groups by group Id, using a table built in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class LedPanelManager : SingletonMB<LedPanelManager>
{
    [SerializeField]
    private List<LedPanelGroup> ledPanelsGroups = new List<LedPanelGroup>();

    private Dictionary<byte, LedPanelGroup> keyValuePairs = new Dictionary<byte, LedPanelGroup>();
    private void Start()
    {
        foreach (LedPanelGroup ledGroup in ledPanelsGroups)
        {
            // With duplicate Ids the last group wins; impacts before Start or for unknown Ids are
            // ignored.
            keyValuePairs[ledGroup.Id] = ledGroup;
        }
    }

    public void Impact(byte id, Vector3 contactPoint)
    {
        if(!keyValuePairs.TryGetValue(id, out LedPanelGroup panel))
        {
            return;
        }
        panel.Impact(contactPoint);
    }
}
