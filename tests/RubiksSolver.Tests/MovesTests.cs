/*
 * Tests move notation: text is parsed to move numbers and back, bad tokens are rejected, and moves
 * are inverted, turned about the y axis and simplified.
 */
using System;
using System.Linq;
using RubiksSolver.Core;
using Xunit;

namespace RubiksSolver.Tests;

public class MovesTests
{
    [Fact]
    public void ParseAndToStringRoundTrip()
    {
        // The expected numbers fit face*3 plus 0, 1 or 2 for a quarter, half or inverse turn, with
        // the faces in the order U R F D L B; the extra spaces drop out on the round trip.
        Assert.Equal([3, 1, 8, 11, 15, 13], Moves.Parse("R U2 F' D' B L2"));
        Assert.Equal("R U2 F' D' B L2", Moves.ToString(Moves.Parse(" R  U2 F' D' B L2 ")));
    }

    [Theory]
    [InlineData("R X")]
    [InlineData("R3")]
    public void ParseRejectsABadMove(string text) => Assert.Throws<FormatException>(() => Moves.Parse(text));

    [Fact]
    public void InverseSwapsQuarterTurnsAndKeepsHalfTurns()
    {
        Assert.Equal(Moves.Parse("R' U F2"), Moves.Parse("R U' F2").Select(Moves.Inverse));
    }

    [Fact]
    public void OrientTurnsFacesAboutYAndFourTurnsGiveTheSameMoves()
    {
        var alg = Moves.Parse("R U F' L2 B D");
        Assert.Equal(Moves.Parse("B U R' F2 L D"), Moves.Orient(alg, 1));
        Assert.Equal(alg, Moves.Orient(alg, 4));
    }

    [Theory]
    [InlineData("R U U' R'", "")]
    [InlineData("R R2", "R'")]
    public void SimplifyMergesAndCascades(string moves, string expected) =>
        Assert.Equal(expected, Moves.ToString(Moves.Simplify(Moves.Parse(moves))));
}
