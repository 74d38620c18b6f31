/*
 * Evaluates a cubic Bezier curve and, in the editor, draws one from the source transform to the
 * target transform with a handle at each end. The gizmo code only feeds the static Bezier method
 * positions and handles taken from the two transforms.
 */
using UnityEngine;

public class BezierCurvy : MonoBehaviour
{
    public Vector3 handleIn;
    public Vector3 handleOut;
    public float handleInScale;

    public Transform target;
    public Transform source;

    void OnDrawGizmos()
    {
        if (target == null || source == null)
        {
            return;
        }

        Vector3 start = source.position;
        Gizmos.color = Color.cyan;
        for (float i = 1; i <= 100; i ++)
        {
            float delta = i / 100f;
            // TransformVector turns each handle from local to world space, so the handles rotate
            // and scale with their transform. As i runs from 1 to 100, delta steps from 0.01 to
            // 1.0.
            Vector3 p = Bezier(source.position + source.TransformVector(handleIn), source.position, target.position, target.position + target.TransformVector(handleOut), delta);
            Gizmos.DrawLine(start, p);
            Gizmos.DrawLine(source.position, source.position + handleIn);
            Gizmos.DrawLine(target.position, target.position + handleOut);
            start = p;
        }
    }

    /// <summary>
    /// Expands the curve with control points P0, T0, T1, P1 into per-axis cubic coefficients and
    /// evaluates them by Horner's rule in double. So f=0 returns P0 and f=1 returns P1, while T0
    /// and T1 pull the curve without being passed through.
    /// </summary>
    public static Vector3 Bezier(Vector3 T0, Vector3 P0, Vector3 P1, Vector3 T1, float f)
    {
        double ax = 3;
        double bx = -3;
        double cx = 3;
        double dx = -6;
        double ex = 3 ;
        double fx = -3;
        double gx = 3;

        double xa = -P0.x + ax * T0.x + bx * T1.x + P1.x;
        double xb = cx * P0.x + dx * T0.x + ex * T1.x;
        double xc = fx * P0.x + gx * T0.x;
        double xd = P0.x;

        double ay = -P0.y + ax * T0.y + bx * T1.y + P1.y;
        double by = cx * P0.y + dx * T0.y + ex * T1.y;
        double cy = fx * P0.y + gx * T0.y;
        double dy = P0.y;

        double az = -P0.z + ax * T0.z + bx * T1.z + P1.z;
        double bz = cx * P0.z + dx * T0.z + ex * T1.z;
        double cz = fx * P0.z + gx * T0.z;
        double dz = P0.z;

        float px = (float)(((xa * f + xb) * f + xc) * f + xd);
        float py = (float)(((ay * f + by) * f + cy) * f + dy);
        float pz = (float)(((az * f + bz) * f + cz) * f + dz);

        return new Vector3(px, py, pz);
    }
}
