/*
 * Ear-clipping triangulation. It reads the winding from the signed area and, if the polygon is
 * clockwise, walks the indices in reverse. It then repeatedly removes the first vertex whose
 * corner is a convex ear with no other vertex inside it, and emits that corner as a triangle. The
 * result indexes the original points array, three indices per triangle; fewer than three points
 * give an empty array.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits a simple polygon, convex or not, in either winding, into triangles by ear clipping.
/// </summary>
public class Triangulator
{
    private readonly Vector2[] _points;

    public Triangulator(Vector2[] points)
    {
        _points = points;
    }

    /// <summary>
    /// The triangle indices into the points, three a triangle.
    /// </summary>
    public int[] Triangulate()
    {
        var indices = new List<int>();
        int n = _points.Length;
        if (n < 3)
        {
            return indices.ToArray();
        }

        // Work counter-clockwise, so an ear is a left turn.
        var polygon = new List<int>();
        // Shoelace sign: a positive area means counter-clockwise, so for a clockwise polygon the
        // index list is reversed.
        bool counterClockwise = Area() > 0;
        for (int i = 0; i < n; i++)
        {
            polygon.Add(counterClockwise ? i : n - 1 - i);
        }

        // The guard allows 2n passes without an ear and is reset each time an ear is found; if it
        // runs out, the loop stops early and the remaining polygon is dropped unless exactly three
        // vertices are left.
        int guard = 2 * n;
        while (polygon.Count > 3 && guard-- > 0)
        {
            for (int i = 0; i < polygon.Count; i++)
            {
                // Previous, current and next vertex, wrapping around the ends of the shrinking
                // list.
                int a = polygon[(i + polygon.Count - 1) % polygon.Count], b = polygon[i], c = polygon[(i + 1) % polygon.Count];
                if (IsEar(a, b, c, polygon))
                {
                    indices.Add(a);
                    indices.Add(b);
                    indices.Add(c);
                    polygon.RemoveAt(i);
                    guard = 2 * n;
                    break;
                }
            }
        }
        // The last three vertices form the final triangle.
        if (polygon.Count == 3)
        {
            indices.AddRange(polygon);
        }

        return indices.ToArray();
    }

    private float Area()
    {
        float area = 0;
        // For the square (0,0), (1,0), (1,1), (0,1), the terms are 0, 0, 1 and 1, and half their
        // sum gives an area of 1.
        for (int p = _points.Length - 1, q = 0; q < _points.Length; p = q++)
        {
            area += _points[p].x * _points[q].y - _points[q].x * _points[p].y;
        }
        return area * 0.5f;
    }

    private static float Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    private bool IsEar(int a, int b, int c, List<int> polygon)
    {
        Vector2 pa = _points[a], pb = _points[b], pc = _points[c];
        // An ear must make a strict left turn; collinear and reflex corners are rejected.
        if (Cross(pa, pb, pc) <= 1e-9f)
        {
            return false;
        }
        foreach (int p in polygon)
        {
            if (p == a || p == b || p == c)
            {
                continue;
            }
            Vector2 pp = _points[p];
            // Any other vertex inside the triangle, or on its edge, blocks the ear.
            if (Cross(pa, pb, pp) >= 0 && Cross(pb, pc, pp) >= 0 && Cross(pc, pa, pp) >= 0)
            {
                return false;
            }
        }
        return true;
    }
}
