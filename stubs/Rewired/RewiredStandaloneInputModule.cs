// Stand-in for Rewired's UnityUI integration (namespace Rewired.Integration.UnityUI): the input module: each push of a player's UI axes moves the selection to the next or previous selectable beside it (a vertical menu) or steps a selected slider, and the submit button clicks the selected button or toggle.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        public string horizontalAxis = "UIHorizontal";
        public string verticalAxis = "UIVertical";
        public string submitButton = "UISubmit";

        private readonly Dictionary<int, Vector2> pushed = new Dictionary<int, Vector2>();

        private void Update()
        {
            EventSystem system = EventSystem.current;
            if (system == null || !system.sendNavigationEvents)
            {
                return;
            }
            foreach (Player player in ReInput.players.Players)
            {
                GameObject selected = system.currentSelectedGameObject;
                if (selected == null)
                {
                    return;
                }
                Vector2 axes = new Vector2(player.GetAxis(horizontalAxis), player.GetAxis(verticalAxis));
                pushed.TryGetValue(player.id, out Vector2 before);
                pushed[player.id] = axes;
                Slider slider = selected.GetComponent<Slider>();
                if (Mathf.Abs(axes.x) >= 0.5f && Mathf.Abs(before.x) < 0.5f && slider != null && slider.IsInteractable())
                {
                    slider.value += Mathf.Sign(axes.x) * (slider.wholeNumbers ? 1f : (slider.maxValue - slider.minValue) * 0.1f);
                }
                else if (Mathf.Abs(axes.y) >= 0.5f && Mathf.Abs(before.y) < 0.5f)
                {
                    Selectable next = Beside(selected, axes.y < 0f ? 1 : -1);
                    if (next != null)
                    {
                        next.Select();
                    }
                }
                if (player.GetButtonDown(submitButton))
                {
                    selected.GetComponent<Button>()?.OnSubmit(null);
                    selected.GetComponent<Toggle>()?.OnSubmit(null);
                }
            }
        }

        // The nearest active, interactable selectable among the selected one's siblings, below (1) or above (-1).
        private static Selectable Beside(GameObject selected, int step)
        {
            Transform parent = selected.transform.parent;
            if (parent == null)
            {
                return null;
            }
            for (int i = selected.transform.GetSiblingIndex() + step; i >= 0 && i < parent.childCount; i += step)
            {
                Selectable s = parent.GetChild(i).GetComponent<Selectable>();
                if (s != null && s.gameObject.activeInHierarchy && s.IsInteractable())
                {
                    return s;
                }
            }
            return null;
        }
    }
}
