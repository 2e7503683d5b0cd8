namespace RubiksSolver.Core;

/// <summary>One stage of the solving method.</summary>
public sealed record Stage(string Title, string Description);

/// <summary>
/// A solution move with the index of the stage it belongs to and its sub-step label.
/// </summary>
public sealed record SolutionMove(int Move, int StageIndex, string SubStep);
