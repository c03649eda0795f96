using UnityEngine;

/// <summary>
/// Inset of a stretched RectTransform's edges from its anchors, as the inspector shows them.
/// </summary>
public static class RectTransformExtensions
{
    public static void SetRight(this RectTransform rt, float right)
    {
        rt.offsetMax = new Vector2(-right, rt.offsetMax.y);
    }

    public static void SetBottom(this RectTransform rt, float bottom)
    {
        rt.offsetMin = new Vector2(rt.offsetMin.x, bottom);
    }
}
