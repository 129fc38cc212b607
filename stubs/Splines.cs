// Stand-in for the spline plugin (SuperSplines): Spline, an ordered list of SplineNode transforms joined by a
// cardinal (Catmull-Rom, tension 0.5) curve written as cubic Bezier segments; params are normalised by arc length.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SplineNode : MonoBehaviour
{
}

public class Spline : MonoBehaviour
{
    const int Samples = 32; // per segment, for the arc-length table
    const float Tension = 0.5f;

    public List<SplineNode> splineNodesArray = new List<SplineNode>();

    Vector3[] points = new Vector3[0];
    float[] table = new float[0]; // cumulative arc length at each sample

    public SplineNode[] SplineNodes => splineNodesArray.Where(n => n != null).ToArray();

    public float Length
    {
        get { Refresh(); return table.Length > 0 ? table[table.Length - 1] : 0f; }
    }

    public void UpdateSpline() => Refresh();

    // Rebuilds the arc-length table when the nodes (or their positions) changed since the last query.
    void Refresh()
    {
        Vector3[] p = SplineNodes.Select(n => n.transform.position).ToArray();
        if (p.SequenceEqual(points)) return;
        points = p;
        int count = p.Length < 2 ? 0 : (p.Length - 1) * Samples + 1;
        table = new float[count];
        for (int i = 1; i < count; i++)
            table[i] = table[i - 1] + Vector3.Distance(Evaluate((i - 1) / (float)Samples), Evaluate(i / (float)Samples));
    }

    // u runs 0..points-1; integer part is the segment.
    Vector3 Evaluate(float u)
    {
        int n = points.Length;
        if (n == 0) return Vector3.zero;
        if (n == 1) return points[0];
        int i = Mathf.Clamp((int)u, 0, n - 2);
        float t = u - i, s = 1f - t;
        Vector3 p0 = points[i], p3 = points[i + 1];
        Vector3 p1 = p0 + (p3 - points[Mathf.Max(i - 1, 0)]) * (Tension / 3f);
        Vector3 p2 = p3 - (points[Mathf.Min(i + 2, n - 1)] - p0) * (Tension / 3f);
        return p0 * (s * s * s) + p1 * (3f * s * s * t) + p2 * (3f * s * t * t) + p3 * (t * t * t);
    }

    // Arc-length param 0..1 -> curve parameter u.
    float ToU(float param)
    {
        Refresh();
        if (table.Length == 0) return 0f;
        float d = Mathf.Clamp01(param) * table[table.Length - 1];
        int k = 1;
        while (k < table.Length - 1 && table[k] < d) k++;
        float span = table[k] - table[k - 1];
        float f = span > 0f ? (d - table[k - 1]) / span : 0f;
        return (k - 1 + f) / Samples;
    }

    public Vector3 GetPositionOnSpline(float param) => Evaluate(ToU(param));

    public Vector3 GetTangentToSpline(float param)
    {
        float u = ToU(param), h = 0.001f;
        float a = Mathf.Max(u - h, 0f), b = Mathf.Min(u + h, Mathf.Max(points.Length - 1, 0));
        return (Evaluate(b) - Evaluate(a)).normalized;
    }

    // Coarse scan from start to end by step, then refines around the best param, halving the step each iteration.
    public float GetClosestPointParam(Vector3 point, int iterations, float start = 0f, float end = 1f, float step = 0.01f)
    {
        float best = start, bestDist = float.MaxValue;
        for (float p = start; p <= end + step * 0.5f; p += step) Consider(Mathf.Min(p, end));
        for (int i = 0; i < iterations; i++)
        {
            step *= 0.5f;
            float c = best;
            Consider(Mathf.Clamp(c - step, start, end));
            Consider(Mathf.Clamp(c + step, start, end));
        }
        return best;

        void Consider(float p)
        {
            float d = (GetPositionOnSpline(p) - point).sqrMagnitude;
            if (d < bestDist) { bestDist = d; best = p; }
        }
    }
}
