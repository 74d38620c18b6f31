/*
 * Static numeric and geometry helpers: float comparison, clamping, linear remapping, an in-place
 * list shuffle extension, a point-in-triangle test and a yaw-based direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class MathUtility
{
    /// <summary>
    /// The comparison is strict, so a difference exactly equal to epsilon counts as not equal.
    /// </summary>
    public static bool Approximately(float a, float b, float epsilon = 0.001f)
    {
        return Mathf.Abs(a - b) < epsilon;
    }

    public static long ClampLong(long value, long min, long max)
    {
        if (value < min)
        {
            return min;
        }
        if (value > max)
        {
            return max;
        }
        return value;
    }

    /// <summary>
    /// Fisher–Yates shuffle from the back. UnityEngine's int Random.Range excludes its upper bound,
    /// so k lies in 0..n: for three items, slot 2 swaps with any of 0..2, then slot 1 with 0..1.
    /// Lists of zero or one item are left as they are.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
              var k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static void Swap<T>(ref T lhs, ref T rhs) { T temp = lhs; lhs = rhs; rhs = temp; }

    public static float Remap(float value, float low1, float high1, float low2, float high2)
    {
        // Maps value linearly from [low1, high1] onto [low2, high2] without clamping: Remap(5, 0,
        // 10, 0, 100) gives 50, and Remap(15, 0, 10, 0, 100) gives 150.
        return low2 + (value - low1) * (high2 - low2) / (high1 - low1);
    }

    /// <summary>
    /// 检查某点是否在三角形内
    /// </summary>
    /// <param name="point"></param>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="c"></param>
    /// <returns></returns>
    public static bool CheckPointInTriangle(Vector3 point, Vector3 a, Vector3 b, Vector3 c)
    {
        // Despite the names, AB runs to c and AC runs to b. u weighs the c-a edge and v the b-a
        // edge, and because the range tests treat u and v alike, the result is the same.
        Vector3 AB = (c - a);
        Vector3 AC = (b - a);
        Vector3 AP = (point - a);

        //AB点乘AB、AC点乘AC、AB点乘AC
        float ABAB = Vector3.Dot(AB,AB);
        float ABAC = Vector3.Dot(AB, AC);
        float ABAP = Vector3.Dot(AB, AP);
        float ACAC = Vector3.Dot(AC, AC);
        float ACAP = Vector3.Dot(AC, AP);

        //计算公用分母
        float denom = 1 / (ABAB * ACAC - ABAC * ABAC);

        //uv顶点权重0 ≤ u, v ≤ 1; u + v ≤ 1
        float u = (ACAC * ABAP - ABAC * ACAP) * denom;
        if (u < 0f || u > 1f) // if u out of range, return directly
        {
            return false;
        }
        float v = (ABAB * ACAP - ABAC * ABAP) * denom;
        if (v < 0f || v > 1f) // if v out of range, return directly
        {
            return false;
        }
        return u + v <= 1f;
    }

    /// <summary>
    /// 角度转世界方向
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="transform"></param>
    /// <returns></returns>
    public static Vector3 DirFromAngle(float angle, Transform transform)
    {
        // Adds angle to the transform's yaw and returns a unit vector on the XZ plane. With yaw 0,
        // angle 0 gives (0, 0, 1) and angle 90 gives (1, 0, 0).
        var rotateAngle = transform.eulerAngles.y + angle;
        return new Vector3( Mathf.Sin(rotateAngle*Mathf.Deg2Rad), 0, Mathf.Cos(rotateAngle * Mathf.Deg2Rad));
    }
}
