/*
 * Feeds Validator.TryBuild color arrays that each differ from a solved cube by one fault, then
 * checks the message it returns and the stickers it outlines. Each row starts from the solved
 * colors and breaks them in one place. The outlined set is sorted before the comparison, so its
 * order does not matter.
 */
using System;
using System.Linq;
using RubiksSolver.Core;
using Xunit;

namespace RubiksSolver.Tests;

public class ValidatorTests
{
    // Facelets used below: corners [0,47,36] (U-B-L) and [2,11,45] (U-R-B); edges [5,10] (U-R),
    // [7,19] (U-F), [1,46] (U-B), [3,37] (U-L), [23,12] (F-R); 28 is a D edge sticker.
    static int[] Solved(Action<int[]> change)
    {
        var c = SolverTests.ColorsOf(new Cube());
        change(c);
        return c;
    }

    static void Swap(int[] c, int a, int b) => (c[a], c[b]) = (c[b], c[a]);

    /// <summary>
    /// Some faults only show up through orientation or parity: a twisted corner, a flipped edge, or
    /// a swapped pair. These outline nothing, because every piece on its own is still a real one. A
    /// duplicate piece outlines both copies. The 53-sticker array also outlines nothing.
    /// </summary>
    public static TheoryData<int[], string, int[]> Problems => new()
    {
        { new int[53], "Need 54 stickers.", [] },
        { Solved(c => c[22] = -1), "The Front center has no color.", [22] },
        { Solved(c => c[13] = c[4]), "Two centers are both Yellow.", [4, 13] },
        { Solved(c => c[0] = -1), "1 sticker has not been colored yet", [0] },
        { Solved(c => c[0] = c[9]), "There are 10 Orange stickers", [0, 9, 10, 11, 12, 13, 14, 15, 16, 17] },
        { Solved(c => Swap(c, 47, 28)), "colors Yellow-White-Red, which doesn't exist", [0, 36, 47] },
        { Solved(c => Swap(c, 47, 36)), "The Yellow-Blue-Red corner (outlined in red) has its colors in a mirrored order", [0, 36, 47] },
        { Solved(c => { Swap(c, 11, 46); Swap(c, 45, 37); }), "The Yellow-Blue-Red corner appears twice", [0, 2, 11, 36, 45, 47] },
        { Solved(c => Swap(c, 19, 28)), "colors Yellow-White, which doesn't exist", [7, 19] },
        { Solved(c => Swap(c, 10, 23)), "The Yellow-Green edge appears twice", [5, 7, 10, 19] },
        { Solved(c => (c[0], c[47], c[36]) = (c[36], c[0], c[47])), "one corner is twisted in place", [] },
        { Solved(c => Swap(c, 7, 19)), "one edge is flipped in place", [] },
        { Solved(c => { Swap(c, 5, 7); Swap(c, 10, 19); }), "two pieces are swapped", [] },
    };

    [Theory]
    [MemberData(nameof(Problems))]
    public void TryBuildNamesTheProblemAndOutlinesItsStickers(int[] colors, string message, int[] bad)
    {
        // The built cube is discarded, because only the message and the outlined stickers matter
        // here.
        var problem = Validator.TryBuild(colors, SolverTests.ColorName, out _, out var outlined);

        Assert.Contains(message, problem);
        Assert.Equal(bad, outlined.Order());
    }
}
