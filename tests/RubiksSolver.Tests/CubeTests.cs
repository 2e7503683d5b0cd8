/*
 * Checks the Cube model: each of the 18 moves is undone by its inverse, and IsSolvedAt tells, for
 * one facelet or a whole set, whether the stickers still hold their solved colors.
 */
using RubiksSolver.Core;
using Xunit;

namespace RubiksSolver.Tests;

public class CubeTests
{
    [Fact]
    public void EveryMoveFollowedByItsInverseLeavesTheCubeSolved()
    {
        for (int m = 0; m < 18; m++)
        {
            var cube = new Cube();
            cube.Move(m);
            // This check proves that every move changes the cube, so a move that does nothing
            // cannot pass.
            Assert.False(cube.IsSolved());
            cube.Move(Moves.Inverse(m));
            Assert.True(cube.IsSolved());
        }
    }

    [Fact]
    public void IsSolvedAtTellsSolvedFaceletsFromMovedOnes()
    {
        var cube = new Cube();
        cube.Apply(Moves.Parse("R"));

        // R turns clockwise seen from the right: the front column moves up onto U.
        Assert.Equal(Geo.F, cube.F[8]);
        Assert.False(cube.IsSolvedAt(8));
        Assert.True(cube.IsSolvedAt(0));
        Assert.True(cube.IsSolvedAt([0, 3, 13, 27]));
        Assert.False(cube.IsSolvedAt([0, 3, 8]));
    }
}
