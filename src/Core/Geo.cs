using System.Collections.Generic;
using System.Linq;

namespace RubiksSolver.Core;

/// <summary>
/// 3x3 cube geometry, derived once in a right-handed frame and exposed as lookup tables.
/// Facelet index = face * 9 + row * 3 + col, faces in Geo.FaceChars order.
/// A move is a quarter, half or counter-quarter turn of one of the six outer layers.
/// </summary>
public static class Geo
{
    /// <summary>
    /// These values index FaceNormal and FaceChars and give move ids face*3+turn, so all three must
    /// stay in the same order.
    /// </summary>
    public const int U = 0, R = 1, F = 2, D = 3, L = 4, B = 5;
    public const string FaceChars = "URFDLB";

    public static readonly (int X, int Y, int Z)[] FaceNormal =
    {
        (0, 1, 0), (1, 0, 0), (0, 0, 1), (0, -1, 0), (-1, 0, 0), (0, 0, -1),
    };

    /// <summary>
    /// Position on the ideal cube [-1,1]^3 of the sticker at (face f, row r, col c).
    /// </summary>
    private static (int X, int Y, int Z) FaceletPos(int f, int r, int c) => f switch
    {
        U => (c - 1, 1, r - 1),
        D => (c - 1, -1, 1 - r),
        F => (c - 1, 1 - r, 1),
        B => (1 - c, 1 - r, -1),
        R => (1, 1 - r, 1 - c),
        _ => (-1, 1 - r, c - 1),
    };

    public static readonly (int X, int Y, int Z)[] Pos = new (int, int, int)[54];
    public static readonly (int X, int Y, int Z)[] Nrm = new (int, int, int)[54];

    /// <summary>Per-move action on the facelet index: To[move][facelet] = destination.</summary>
    public static readonly int[][] To = new int[18][];

    /// <summary>8 corner cubies as {U/D sticker, then the other two in right-handed order}.</summary>
    public static readonly int[][] Corners;

    /// <summary>12 edge cubies as {U/D sticker (F/B sticker for middle-layer edges), other sticker}.</summary>
    public static readonly int[][] Edges;

    /// <summary>For each edge sticker the index of the other sticker of its edge, else -1.</summary>
    public static readonly int[] EdgePartner = new int[54];

    private static int Dot((int X, int Y, int Z) a, (int X, int Y, int Z) b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    private static (int X, int Y, int Z) Cross((int X, int Y, int Z) a, (int X, int Y, int Z) b) =>
        (a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

    /// <summary>Clockwise quarter turn of v about axis n, seen from outside along n.</summary>
    private static (int X, int Y, int Z) RotCw((int X, int Y, int Z) v, (int X, int Y, int Z) n)
    {
        // Computes v' = n(n·v) − n×v, a −90° rotation about n. Example: n = (0,1,0) and v =
        // (1,0,0) give (0,0,1).
        int d = Dot(n, v);
        var c = Cross(n, v);
        return (n.X * d - c.X, n.Y * d - c.Y, n.Z * d - c.Z);
    }

    static Geo()
    {
        var lookup = new Dictionary<((int X, int Y, int Z) P, (int X, int Y, int Z) N), int>();
        for (int f = 0; f < 6; f++)
        {
            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    int i = f * 9 + r * 3 + c;
                    Pos[i] = FaceletPos(f, r, c);
                    Nrm[i] = FaceNormal[f];
                    lookup[(Pos[i], Nrm[i])] = i;
                }
            }
        }

        for (int fa = 0; fa < 6; fa++)
        {
            var n = FaceNormal[fa];
            var layer = new int[54];
            for (int i = 0; i < 54; i++)
            {
                // A sticker is in the turning layer when its position lies on the face's plane.
                // Rotating its normal as well lands it on the right face, and all other stickers
                // map to themselves.
                layer[i] = Dot(Pos[i], n) == 1
                    ? lookup[(RotCw(Pos[i], n), RotCw(Nrm[i], n))]
                    : i;
            }

            var sq = new int[54];
            var cu = new int[54];
            for (int i = 0; i < 54; i++)
            {
                // Composes the quarter turn with itself: twice gives the half turn, three times
                // the counter-clockwise turn.
                sq[i] = layer[layer[i]];
                cu[i] = layer[sq[i]];
            }

            // Slots fa*3+0, +1 and +2 match the CW, 180 and CCW codes in Moves.
            To[fa * 3] = layer;
            To[fa * 3 + 1] = sq;
            To[fa * 3 + 2] = cu;
        }

        // Stickers sharing a position form one cubie. Corners: U/D sticker first, the other two
        // in right-handed order. Edges: U/D sticker first, else the F/B one.
        var cs = new List<int[]>();
        var es = new List<int[]>();
        for (int i = 0; i < 54; i++)
        {
            // -1 stays on centre and corner stickers.
            EdgePartner[i] = -1;
        }

        // Centres form groups of one and are skipped, and the core position has no sticker.
        // GroupBy keeps first-seen order, so cubies are listed by their lowest facelet index.
        foreach (var cubie in Enumerable.Range(0, 54).GroupBy(i => Pos[i]))
        {
            var group = cubie.ToList();
            if (group.Count == 3)
            {
                // Every corner lies at y = ±1, so it has exactly one U/D sticker.
                int d = group.First(i => Nrm[i].Y != 0);
                var others = group.Where(i => i != d).ToList();
                int x = others[0], y = others[1];
                // The triple product of three face normals is ±1, and swapping makes (d, x, y)
                // right-handed.
                if (Dot(Cross(Nrm[d], Nrm[x]), Nrm[y]) < 0)
                {
                    int t = x;
                    x = y;
                    y = t;
                }

                cs.Add(new[] { d, x, y });
            }
            else if (group.Count == 2)
            {
                // Middle-layer edges lie at y = 0 and have no U/D sticker, but always have an F or
                // B sticker.
                int first = group.Where(i => Nrm[i].Y != 0).DefaultIfEmpty(-1).First();
                if (first < 0)
                {
                    first = group.First(i => Nrm[i].Z != 0);
                }

                int second = group.First(i => i != first);
                es.Add(new[] { first, second });
                EdgePartner[first] = second;
                EdgePartner[second] = first;
            }
        }

        Corners = cs.ToArray();
        Edges = es.ToArray();
    }

    public static int FaceOf(int facelet) => facelet / 9;
}
