using UnityEngine;

public partial class IntersectionTest {

    /// <summary>
    /// True when segment a1-a2 crosses segment b1-b2; point is the crossing and factor its place
    /// along a1-a2 (0 at a1, 1 at a2). Parallel segments never cross.
    /// </summary>
    public static bool IsLineIntersecting(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 point, out float factor) {
        point = Vector2.zero;
        factor = 0f;
        Vector2 a = a2 - a1;
        Vector2 b = b2 - b1;
        float denominator = a.x * b.y - a.y * b.x;
        if (denominator == 0f) {
            return false;
        }
        Vector2 c = b1 - a1;
        float t = (c.x * b.y - c.y * b.x) / denominator;
        float u = (c.x * a.y - c.y * a.x) / denominator;
        if (t < 0f || t > 1f || u < 0f || u > 1f) {
            return false;
        }
        factor = t;
        point = a1 + a * t;
        return true;
    }
}
