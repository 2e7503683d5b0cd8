using System;
using System.Collections.Generic;
using System.Linq;

namespace RubiksSolver.Core;

/// <summary>
/// Runs the seven stages in order on one working copy. Every stage after the first searches from
/// the state the previous stage left, and it must keep all earlier pieces in place.
/// </summary>
public static class Solver
{
    //  The seven stages of the beginner's method.
    public static readonly Stage[] Stages =
    [
        new("1. Bottom cross",    "Make a {D} cross on the bottom face. Each cross edge's side color must match the center beside it."),
        new("2. Bottom corners",  "Put the four {D} corners in place to finish the whole bottom layer."),
        new("3. Middle layer",    "Insert the four middle-layer edges (the edges that have no {U} on them)."),
        new("4. Top cross",       "Make a {U} cross on the top face. The side colors don't need to match yet."),
        new("5. Top face",        "Twist the top corners so the whole top face is {U}."),
        new("6. Top corners",     "Move the top corners to their correct spots."),
        new("7. Top edges",       "Cycle the top edges into place to finish the cube."),
    ];

    static readonly int[] EdgeFacelets;    // the 24 edge facelets
    static readonly int[] EdgeLocal;       // facelet -> index in EdgeFacelets, or -1
    static readonly int[][] EdgeTo;        // per move: where each edge facelet goes

    // ------------------------------------------------------------------
    //  Stage 1 - find the shortest cross solution with BFS on edge states.
    //  Corners don't matter for building the cross, so moves are tracked
    //  only for the four cross edges: 24^4 = 331,776 states.
    // ------------------------------------------------------------------
    static readonly int[] CrossEdges;      // the four cross edge "slots"
    /// <summary>
    /// 255 marks a state not reached yet, so every reachable distance must stay below 255.
    /// </summary>
    static readonly byte[] CrossDist;      // BFS distance from the solved state
    static readonly int[] CrossFacelets;   // 8 facelets: each cross edge + its partner

    /// <summary>
    /// EdgeTo and the edge indexes must be built before the BFS below, which calls MoveCross for
    /// every state.
    /// </summary>
    static Solver()
    {
        // lookup tables: state encoding, per move the image of each edge facelet
        EdgeTo = new int[18][];
        EdgeFacelets = Geo.Edges.SelectMany(e => e).ToArray();
        EdgeLocal = new int[54];
        // -1 marks corner and center facelets, which have no edge index.
        for (int i = 0; i < 54; i++) EdgeLocal[i] = -1;
        for (int k = 0; k < 24; k++) EdgeLocal[EdgeFacelets[k]] = k;
        for (int m = 0; m < 18; m++)
            EdgeTo[m] = EdgeFacelets.Select(g => EdgeLocal[Geo.To[m][g]]).ToArray();

        // The order of these four facelets fixes which digit of a state code belongs to which
        // cross edge.
        CrossEdges = Geo.Edges.SelectMany(e => e).Where(i => Geo.FaceOf(i) == Geo.D).ToArray();
        CrossFacelets = CrossEdges.SelectMany(i => new[] { i, Geo.EdgePartner[i] }).ToArray();

        // Y == -1 is the bottom layer and Y == 0 the middle. Sorting by Key fixes the order the
        // pieces are solved in.
        DCorners = Geo.Corners.Where(c => Geo.Pos[c[0]].Y == -1).OrderBy(c => Key(Geo.Pos[c[0]])).ToArray();
        MidEdges = Geo.Edges.Where(e => Geo.Pos[e[0]].Y == 0).OrderBy(e => Key(Geo.Pos[e[0]])).ToArray();

        // ----------------------------------------- BFS over the 24^4 states
        CrossDist = new byte[24 * 24 * 24 * 24];
        for (int i = 0; i < CrossDist.Length; i++) CrossDist[i] = 255;
        // In the solved state each cross facelet sits at its own edge index.
        int start = Encode(CrossEdges.Select(i => EdgeLocal[i]).ToArray());
        var queue = new Queue<int>();
        CrossDist[start] = 0; queue.Enqueue(start);
        var tmp = new int[4];
        while (queue.Count > 0)
        {
            int s = queue.Dequeue();
            byte d = CrossDist[s];
            for (int m = 0; m < 18; m++)
            {
                int t = MoveCross(s, m, tmp);
                // The first visit gives the shortest distance, since every move counts as one
                // step. The walk in SolveCross needs each state at distance d to have a neighbor
                // at d-1, which holds when the 18 moves include each move's inverse.
                if (CrossDist[t] == 255) { CrossDist[t] = (byte)(d + 1); queue.Enqueue(t); }
            }
        }
    }

    /// <summary>
    /// Base-24 code with the first edge most significant. For example, [0,1,2,3] gives
    /// ((0*24+1)*24+2)*24+3 = 627. Codes run from 0 to 331,775.
    /// </summary>
    static int Encode(int[] e) => ((e[0] * 24 + e[1]) * 24 + e[2]) * 24 + e[3];

    /// <summary>
    /// Decodes s into buf (overwritten, last digit first), maps each edge facelet through move m,
    /// and re-encodes.
    /// </summary>
    static int MoveCross(int s, int m, int[] buf)
    {
        for (int k = 3; k >= 0; k--) { buf[k] = s % 24; s /= 24; }
        var map = EdgeTo[m];
        return ((map[buf[0]] * 24 + map[buf[1]]) * 24 + map[buf[2]]) * 24 + map[buf[3]];
    }

    // finds where each cross edge sits on the cube, then walks the distance table
    // down to the solved cross.
    static List<int> SolveCross(Cube c)
    {
        var src = new int[4];
        for (int k = 0; k < 4; k++)
        {
            // Colors are stored as face indexes, so the edge is found by its D sticker together
            // with the partner's face color.
            int partner = Geo.EdgePartner[CrossEdges[k]];
            int otherColor = Geo.FaceOf(partner);
            src[k] = -1;
            foreach (int i in EdgeFacelets)
                if (c.F[i] == Geo.D && c.F[Geo.EdgePartner[i]] == otherColor) { src[k] = EdgeLocal[i]; break; }
            if (src[k] < 0) throw new InvalidOperationException("Cross edge not found.");
        }
        int s = Encode(src);
        var workBuf = new int[4];
        var answer = new List<int>();
        // Each pass takes the first move that lowers the distance, so the answer has exactly as
        // many moves as the start state's CrossDist.
        while (CrossDist[s] != 0)
        {
            for (int m = 0; m < 18; m++)
            {
                int t = MoveCross(s, m, workBuf);
                if (CrossDist[t] < CrossDist[s]) { answer.Add(m); s = t; break; }
            }
        }
        return answer;
    }

    // ------------------------------------------------------------------
    //  Per-stage searches. Each stage works with a small set of core moves.
    // ------------------------------------------------------------------

    // A "macro move" is a group of core moves that must never be separated.
    // IsU marks a plain U turn; two of those in a row are never tried.
    sealed record Macro(int[] Moves, bool IsU);

    /// <summary>
    /// Core moves 0, 1 and 2, each a macro of its own marked IsU.
    /// </summary>
    static readonly Macro[] UTurns =
        Enumerable.Range(0, 3).Select(k => new Macro(new[] { k }, true)).ToArray();

    // the four orientations of the given core-move sequences, plus (optionally) the
    // U turns so that algorithms designed at a fixed angle can be inserted at any angle
    static List<Macro> AllOrientations(bool withUTurns, params string[] algs)
    {
        var list = withUTurns ? new List<Macro>(UTurns) : new List<Macro>();
        foreach (string a in algs)
        {
            int[] ms = Moves.Parse(a);
            // Each algorithm adds four macros. Two algorithms plus the U turns give 3 + 8 = 11.
            for (int k = 0; k < 4; k++) list.Add(new Macro(Moves.Orient(ms, k), false));
        }
        return list;
    }

    // the bottom corners and middle-layer edges, in the order they are solved
    static readonly int[][] DCorners;
    static readonly int[][] MidEdges;

    /// <summary>
    /// Orders a position by the signs of X and Z and ignores Y. Any position not matched, such as
    /// (-1, y, 1), gets 3.
    /// </summary>
    internal static int Key((int X, int Y, int Z) p) => p switch
    {
        (1, _, 1) => 0,
        (1, _, -1) => 1,
        (-1, _, -1) => 2,
        _ => 3,
    };

    // Iterative deepening search over the macros until the goal predicate holds.
    // Two U turns in a row are skipped, as they always merge into a single one.
    static List<int> Search(Cube c, List<Macro> macros, Func<Cube, bool> goal, int maxDepth)
    {
        // Dfs checks the goal only at depth 0, and the depth loop starts at 1, so a goal that is
        // already met is handled here.
        if (goal(c)) return new List<int>();
        var path = new List<Macro>();
        bool Dfs(Cube cur, int depth, bool prevU)
        {
            // Only paths of exactly the starting depth in macros are tested here. Shorter ones
            // were tried in earlier rounds.
            if (depth == 0) return goal(cur);
            foreach (var m in macros)
            {
                if (prevU && m.IsU) continue;
                // A fresh copy per branch keeps cur unchanged for the next macro.
                var next = cur.Clone();
                next.Apply(m.Moves);
                path.Add(m);
                if (Dfs(next, depth - 1, m.IsU)) return true;
                path.RemoveAt(path.Count - 1);
            }
            return false;
        }
        // Depth counts macros, not core moves. The first path found in macro order wins.
        for (int d = 1; d <= maxDepth; d++)
            if (Dfs(c, d, false))
                return Moves.Simplify(path.SelectMany(m => m.Moves));
        throw new InvalidOperationException("Solver search failed - the cube state may be invalid.");
    }

    // ------------------------------------------------------------------
    //  The whole solution
    // ------------------------------------------------------------------

    static string Tok(int facelet) => "{" + Geo.FaceChars[Geo.FaceOf(facelet)] + "}";

    public static List<SolutionMove> Solve(Cube start)
    {
        var result = new List<SolutionMove>();
        var c = start.Clone();

        // Records the moves and then applies them, so the next search starts from the updated
        // state.
        void Do(List<int> moves, int stage, string sub)
        {
            foreach (int m in moves) result.Add(new SolutionMove(m, stage, sub));
            c.Apply(moves);
        }

        // ---- 1. Make the cross with its four piece pairs ------------------
        Do(SolveCross(c), 0, "Build the {D} cross");

        // ---- 2. Make the bottom corners one by one -------------------------
        var macros = new List<Macro>(UTurns);
        var trigger = Moves.Parse("R U R' U'");
        // 4 orientations times 1 to 5 repeats gives 20 macros, plus the 3 U turns.
        for (int t = 0; t < 4; t++)
            for (int k = 1; k <= 5; k++)
            {
                var oriented = Moves.Orient(trigger, t);
                macros.Add(new Macro(Enumerable.Repeat(oriented, k).SelectMany(x => x).ToArray(), false));
            }

        // Grows with each placed piece so later searches can't disturb it.
        var f2l = new List<int>(CrossFacelets);   // facelets that are already locked in
        foreach (var dc in DCorners)
        {
            var goalSet = f2l.Concat(dc).ToArray();
            Do(Search(c, macros, x => x.IsSolvedAt(goalSet), 4), 1,
                $"Place the {Tok(dc[0])}-{Tok(dc[1])}-{Tok(dc[2])} corner");
            f2l.AddRange(dc);
        }

        // ---- 3. Make the middle-layer edges one by one ---------------------
        var macros2 = AllOrientations(true,
            "U R U' R' U' F' U F",
            "U' L' U L U F U' F'");

        foreach (var me in MidEdges)
        {
            var goalSet = f2l.Concat(me).ToArray();
            Do(Search(c, macros2, x => x.IsSolvedAt(goalSet), 5), 2,
                $"Insert the {Tok(me[0])}-{Tok(me[1])} edge");
            f2l.AddRange(me);
        }

        // ---- 4. Make the {U} cross on top ----------------------------------
        var f2lDone = f2l.ToArray();
        var macros3 = AllOrientations(true,
            "F R U R' U' F'",
            "F U R U' R' F'");
        // Positions 1, 3, 5 and 7 of face 0 (Up), the four stickers around center 4.
        var topEdges = new[] { 1, 3, 5, 7 };
        // Requiring f2lDone rejects any sequence that breaks the first two layers.
        Do(Search(c, macros3, x => x.IsSolvedAt(f2lDone) && x.IsSolvedAt(topEdges), 5), 3,
            "Make the {U} cross on top");

        // ---- 5. Make the whole top face {U} --------------------------------
        var topFace = Enumerable.Range(0, 9).ToArray();
        var macros4 = AllOrientations(true,
            "R U R' U R U2 R'",
            "R U2 R' U' R U' R'");
        Do(Search(c, macros4, x => x.IsSolvedAt(f2lDone) && x.IsSolvedAt(topFace), 5), 4,
            "Make the whole top face {U}");

        // ---- 6. Put the top corners where they belong location-wise --------
        var cornersAll = Geo.Corners.SelectMany(x => x).ToArray();
        var macros5 = AllOrientations(true,
            "R' F R' B2 R F' R' B2 R2",
            "R2 B2 R F R' B2 R F' R");
        // With the top face already done, checking every corner facelet amounts to checking corner
        // positions.
        Do(Search(c, macros5, x => x.IsSolvedAt(cornersAll) && x.IsSolvedAt(f2lDone), 5), 5,
            "Put the top corners in place");

        // ---- 7. Put the top edges where they belong ------------------------
        var macros6 = AllOrientations(false,
            "R U' R U R U R U' R' U' R2",   // Ua-perm
            "R2 U R U R' U' R' U' R' U R'"); // Ub-perm
        // No U turns here, only the two perms in their four orientations, up to three in a row.
        Do(Search(c, macros6, x => x.IsSolved(), 3), 6,
            "Put the top edges in place");

        // Checks the result before it is handed back.
        if (!c.IsSolved()) throw new InvalidOperationException("Internal error: solution did not solve the cube.");
        return result;
    }
}
