using System;
using System.Collections.Generic;
using System.Linq;

namespace RubiksSolver.Core;

/// <summary>
/// Move encoding, parsing, printing and merging of adjacent same-face turns. Move id = face*3 + turn
/// (0 CW, 1 180, 2 CCW), faces in the Geo.FaceChars face order.
/// </summary>
public static class Moves
{
    /// <summary>
    /// YMap[face] is the face after one quarter turn about y. The turn amount is kept.
    /// </summary>
    private static readonly int[] YMap = { 0, 5, 1, 3, 2, 4 };
    private static readonly string[] Suffix = { "", "2", "'" };

    public static string Name(int m) => $"{Geo.FaceChars[m / 3]}{Suffix[m % 3]}";

    /// <summary>
    /// Swaps CW and CCW and keeps half turns: R (3) gives R' (5).
    /// </summary>
    public static int Inverse(int m) => m / 3 * 3 + (2 - m % 3);

    /// <summary>
    /// Splits on spaces only and matches case-sensitively. Characters after the second are ignored,
    /// and empty input gives an empty array.
    /// </summary>
    public static int[] Parse(string s) => s
        .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
        .Select(t =>
        {
            int f = Geo.FaceChars.IndexOf(t[0]);
            if (f < 0)
            {
                throw new FormatException("Bad move '" + t + "'");
            }

            int o = t.Length == 1 ? 0 : t[1] switch
            {
                '2' => 1,
                '\'' => 2,
                _ => throw new FormatException("Bad move '" + t + "'"),
            };
            return f * 3 + o;
        })
        .ToArray();

    public static string ToString(IEnumerable<int> moves) => string.Join(" ", moves.Select(Name));

    /// <summary>Re-express a solution in the user's orientation (o quarter-turns about y).</summary>
    public static int[] Orient(int[] alg, int o)
    {
        var r = (int[])alg.Clone();
        // Four passes return the original, and o of zero or less leaves the moves unchanged.
        for (int k = 0; k < o; k++)
        {
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = YMap[r[i] / 3] * 3 + r[i] % 3;
            }
        }

        return r;
    }

    /// <summary>Merge adjacent same-face moves in one pass, dropping those that cancel out.</summary>
    public static List<int> Simplify(IEnumerable<int> moves)
    {
        var o = new List<int>();
        foreach (int m in moves)
        {
            // Comparing with the output's last move lets cancellations cascade: R U U' R' reduces
            // to nothing.
            if (o.Count > 0 && o[o.Count - 1] / 3 == m / 3)
            {
                // Turn codes plus one are quarter-turn counts. R then R2 gives (1 + 2) % 4 = 3,
                // i.e. R', and a sum of 0 drops both.
                int s = (o[o.Count - 1] % 3 + 1 + m % 3 + 1) % 4;
                o.RemoveAt(o.Count - 1);
                if (s != 0)
                {
                    o.Add(m / 3 * 3 + s - 1);
                }
            }
            else
            {
                o.Add(m);
            }
        }

        return o;
    }
}
