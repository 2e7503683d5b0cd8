using System;
using System.Collections.Generic;
using System.Linq;

namespace RubiksSolver.Core;

/// <summary>
/// Colors are arbitrary numbers until step 1 ties each one to the face whose center carries it.
/// After that, all checks work on face indexes.
/// </summary>
public static class Validator
{
    // ------------------------------------------------------------------
    //  Verify that the entered colors describe a reachable cube state
    // ------------------------------------------------------------------
    static int Parity(int[] p)
    {
        // Inversion count mod 2. For example, [1, 0, 2] has one inversion and gives 1.
        int parity = 0;
        for (int i = 0; i < p.Length; i++)
            for (int j = i + 1; j < p.Length; j++)
                if (p[i] > p[j]) parity ^= 1;
        return parity;
    }

    // Checks the stickers for things a real cube couldn't have, reporting problems in
    // the order: centers first, then stickers not colored yet, then colors that
    // appear too many or too few times, then impossible corners/edges.
    public static string? TryBuild(int[] colors, Func<int, string> colorName, out Cube cube) =>
        TryBuild(colors, colorName, out cube, out _);

    /// <summary>Same as <see cref="TryBuild(int[],Func{int,string},out Cube)"/>, but when the
    /// colors can't be turned into a reachable cube, also reports exactly which stickers are
    /// involved in the problem (as a set of facelet indexes, <c>face * 9 + position</c>) so
    /// the screen can point them out instead of only describing them in words.</summary>
    public static string? TryBuild(int[] colors, Func<int, string> colorName, out Cube cube, out int[] bad)
    {
        // On failure cube stays null. For twist, flip and swap problems bad stays empty.
        cube = null!;
        bad = [];
        // Later steps index up to 53.
        if (colors.Length != 54) return "Need 54 stickers.";

        // 1. Every center has a color, and no two centers share one
        var colorToFace = new Dictionary<int, int>();
        for (int f = 0; f < 6; f++)
        {
            // Position 4 of each face is its center.
            int v = colors[f * 9 + 4];
            if (v < 0) { bad = [f * 9 + 4]; return $"The {FaceName(f)} center has no color."; }
            if (colorToFace.TryGetValue(v, out int already))
            {
                bad = [already * 9 + 4, f * 9 + 4];
                return $"Two centers are both {colorName(v)}. Every center must be a different color.";
            }
            colorToFace[v] = f;
        }

        // 2. Every sticker has a color
        var unset = Enumerable.Range(0, 54).Where(i => colors[i] < 0 || !colorToFace.ContainsKey(colors[i])).ToArray();
        // A color that no center carries also counts as not colored.
        if (unset.Length > 0)
        {
            bad = unset;
            return $"{unset.Length} sticker{(unset.Length == 1 ? " has" : "s have")} not been colored yet (outlined in red).";
        }

        // 3. Each color appears exactly 9 times
        foreach (var grp in colors.GroupBy(c => c))
            if (grp.Count() != 9)
            {
                bad = Enumerable.Range(0, 54).Where(i => colors[i] == grp.Key).ToArray();
                return $"There are {grp.Count()} {colorName(grp.Key)} stickers, but there should be exactly 9 (outlined in red).";
            }

        // From here each sticker holds the index of the face whose center matches it.
        var faces = colors.Select(c => (byte)colorToFace[c]).ToArray();

        // 4. Each corner is a valid set of three stickers
        var cornerColors = Geo.Corners.Select(c => c.Select(Geo.FaceOf).ToArray()).ToArray();
        // cornersFound maps position to piece. cornerSlot maps piece back to position to spot
        // duplicates.
        var cornersFound = new int[8];      // position -> piece
        var cornerSlot = new int[8];
        for (int i = 0; i < 8; i++) cornerSlot[i] = -1;
        int twistSum = 0;   // total twist; a multiple of 3 on a real cube
        for (int p = 0; p < 8; p++)
        {
            var facelets = Geo.Corners[p];
            var cs = facelets.Select(i => (int)faces[i]).ToArray();
            // A real corner has exactly one U or D sticker. Its place in the facelet list is the
            // corner's twist, 0 to 2.
            int twist = Array.FindIndex(cs, f => f == Geo.U || f == Geo.D);
            // Matched as a set, ignoring order. Order is checked next.
            int piece = Array.FindIndex(cornerColors, sc => sc.OrderBy(x => x).SequenceEqual(cs.OrderBy(x => x)));
            if (piece < 0 || twist < 0)
            {
                bad = facelets;
                return $"The corner outlined in red has colors {string.Join("-", cs.Select(f => colorName(colors[f * 9 + 4])))}, which doesn't exist on a real cube.";
            }
            var expected = cornerColors[piece];
            // Reading from the U/D sticker, the colors must follow the piece's cyclic order. For
            // example, expected [a,b,c] with twist 1 needs cs = [c,a,b]. A mirrored order fails.
            if (cs[twist] != expected[0] || cs[(twist + 1) % 3] != expected[1] || cs[(twist + 2) % 3] != expected[2])
            {
                bad = facelets;
                return $"The {string.Join("-", expected.Select(f => colorName(colors[f * 9 + 4])))} corner (outlined in red) has its colors in a mirrored order, which is impossible. Two of its stickers are probably swapped.";
            }
            if (cornerSlot[piece] >= 0)
            {
                bad = facelets.Concat(Geo.Corners[cornerSlot[piece]]).ToArray();
                return $"The {string.Join("-", expected.Select(f => colorName(colors[f * 9 + 4])))} corner appears twice (outlined in red).";
            }
            cornerSlot[piece] = p;
            cornersFound[p] = piece;
            twistSum += twist;
        }

        // 5. Each edge is a valid pair of stickers
        var edgeColors = Geo.Edges.Select(e => e.Select(Geo.FaceOf).ToArray()).ToArray();
        var edgesFound = new int[12];
        var edgeSlot = new int[12];
        for (int i = 0; i < 12; i++) edgeSlot[i] = -1;
        int flipParity = 0;
        for (int p = 0; p < 12; p++)
        {
            var facelets = Geo.Edges[p];
            var cs = facelets.Select(i => (int)faces[i]).ToArray();
            int piece = Array.FindIndex(edgeColors,
                se => (se[0] == cs[0] && se[1] == cs[1]) || (se[0] == cs[1] && se[1] == cs[0]));
            if (piece < 0)
            {
                bad = facelets;
                return $"The edge outlined in red has colors {string.Join("-", cs.Select(f => colorName(colors[f * 9 + 4])))}, which doesn't exist on a real cube.";
            }
            if (edgeSlot[piece] >= 0)
            {
                bad = facelets.Concat(Geo.Edges[edgeSlot[piece]]).ToArray();
                return $"The {string.Join("-", edgeColors[piece].Select(f => colorName(colors[f * 9 + 4])))} edge appears twice (outlined in red).";
            }
            edgeSlot[piece] = p;
            edgesFound[p] = piece;
            // An edge whose first sticker isn't its piece's first color is flipped. Only an even
            // number of flips is reachable.
            if (cs[0] != edgeColors[piece][0]) flipParity ^= 1;
        }

        // For example, one corner with twist 1 and the rest 0 gives twistSum = 1, which is rejected.
        if (twistSum % 3 != 0)
            return "This cube can't be solved: one corner is twisted in place (all colors are present, but a corner is rotated). " +
                   "Usually this means a sticker was entered wrong - or the cube was reassembled with a twisted corner.";

        if (flipParity != 0)
            return "This cube can't be solved: one edge is flipped in place. Usually this means two stickers of an edge were entered the wrong way round - " +
                   "or the cube was reassembled wrong.";

        // A face quarter turn cycles four corners and four edges, an odd permutation of each. So
        // the two permutation parities always stay equal.
        if (Parity(cornersFound) != Parity(edgesFound))
            return "This cube can't be solved: two pieces are swapped, which can't happen by turning a real cube. " +
                   "Double-check your stickers - two of them may have been entered in each other's place.";

        cube = new Cube(faces);
        return null;
    }

    /// <summary>
    /// Same face order as the "URFDLB" letters used by Solver. Any index above 4 gives "Back".
    /// </summary>
    public static string FaceName(int f) => f switch
    {
        0 => "Up",
        1 => "Right",
        2 => "Front",
        3 => "Down",
        4 => "Left",
        _ => "Back",
    };
}
