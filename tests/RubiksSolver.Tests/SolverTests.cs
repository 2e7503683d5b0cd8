using System;
using System.Linq;
using RubiksSolver.Core;
using Xunit;

namespace RubiksSolver.Tests;

public class SolverTests
{
    // MainWindow's palette names and a new cube's centres (MainWindow.DefaultCenters), face order URFDLB.
    internal static readonly string[] Names = ["White", "Yellow", "Green", "Blue", "Red", "Orange"];
    internal static readonly int[] DefaultCenters = [1, 5, 2, 0, 4, 3];

    internal static string ColorName(int c) => Names[c];

    /// <summary>A cube's stickers in palette colours, as Scramble_Click paints them.</summary>
    internal static int[] ColorsOf(Cube cube) => cube.F.Select(f => DefaultCenters[f]).ToArray();

    [Fact]
    public void ScrambledColorsValidateAndSolveInStageOrder()
    {
        for (int seed = 0; seed < 20; seed++)
        {
            // Built as Scramble_Click does: 25 moves, never the same face twice in a row.
            var rng = new Random(seed);
            var scrambled = new Cube();
            int last = -1;
            for (int i = 0; i < 25; i++) { int m; do m = rng.Next(18); while (m / 3 == last); last = m / 3; scrambled.Move(m); }
            var colors = ColorsOf(scrambled);

            Assert.Null(Validator.TryBuild(colors, ColorName, out var cube));
            Assert.Equal(scrambled.F, cube.F);
            var solution = Solver.Solve(cube);
            var stages = solution.Select(s => s.StageIndex).ToArray();
            Assert.Equal(stages.Order(), stages);
            Assert.All(stages, s => Assert.InRange(s, 0, Solver.Stages.Length - 1));
            cube.Apply(solution.Select(s => s.Move));
            Assert.True(cube.IsSolved());
        }
    }
}
