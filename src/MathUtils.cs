/*
 * Holds 2D vector math; Rotate multiplies by the standard rotation matrix.
 */
using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// Rotates v counter-clockwise by degrees.
    /// </summary>
    public static Vector2 Rotate(Vector2 v, float degrees)
    {
        float radians = degrees * Mathf.Deg2Rad;
        float sin = Mathf.Sin(radians);
        float cos = Mathf.Cos(radians);
        // Example: (1, 0) rotated by 90 degrees gives about (0, 1).
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }
}
