// Stand-in for the community "Triangulator" script (here in its component form: initTriangulator + Triangulate).
// Ear-clipping triangulation of a simple polygon given in either winding. The points are the mesh's x/z
// positions (x, z), and every triangle is returned clockwise in that plane, which in the engine's
// left-handed space is a face pointing up (+Y).
using System.Collections.Generic;
using UnityEngine;

public class Triangulator : MonoBehaviour
{
    Vector2[] points = new Vector2[0];

    public void initTriangulator(Vector2[] points)
    {
        this.points = points ?? new Vector2[0];
    }

    public int[] Triangulate()
    {
        List<int> result = new List<int>();
        int n = points.Length;
        if (n < 3) return result.ToArray();

        // Work counter-clockwise; each emitted triangle is then reversed to clockwise.
        List<int> v = new List<int>(n);
        bool ccw = SignedArea() > 0.0;
        for (int i = 0; i < n; i++) v.Add(ccw ? i : n - 1 - i);

        int guard = 0;
        int at = 0;
        while (v.Count > 3) {
            int m = v.Count;
            int a = v[(at + m - 1) % m], b = v[at], c = v[(at + 1) % m];
            double cross = Cross(points[a], points[b], points[c]);
            // Collinear corners are dropped. After a full round without an ear (degenerate or
            // self-touching input) any convex corner is clipped, after two any corner, so it always ends.
            if (cross == 0.0 || (cross > 0.0 && (guard >= m || NoPointInside(v, a, b, c))) || guard >= 2 * m) {
                if (cross > 0.0) { result.Add(c); result.Add(b); result.Add(a); }
                v.RemoveAt(at);
                at = (at + m - 2) % (m - 1);
                guard = 0;
            }
            else {
                at = (at + 1) % m;
                guard++;
            }
        }
        if (Cross(points[v[0]], points[v[1]], points[v[2]]) > 0.0) { result.Add(v[2]); result.Add(v[1]); result.Add(v[0]); }
        return result.ToArray();
    }

    double SignedArea()
    {
        double area = 0.0;
        for (int i = 0, j = points.Length - 1; i < points.Length; j = i++) {
            area += (double)points[j].x * points[i].y - (double)points[i].x * points[j].y;
        }
        return area * 0.5;
    }

    static double Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        return ((double)b.x - a.x) * ((double)c.y - a.y) - ((double)b.y - a.y) * ((double)c.x - a.x);
    }

    // A vertex at the same position as a corner does not block the ear.
    static bool Same(Vector2 p, Vector2 q) { return p.x == q.x && p.y == q.y; }

    bool NoPointInside(List<int> v, int a, int b, int c)
    {
        foreach (int p in v) {
            if (p == a || p == b || p == c) continue;
            Vector2 q = points[p];
            if (Cross(points[a], points[b], q) >= 0.0 && Cross(points[b], points[c], q) >= 0.0 && Cross(points[c], points[a], q) >= 0.0
                && !Same(q, points[a]) && !Same(q, points[b]) && !Same(q, points[c])) return false;
        }
        return true;
    }
}
