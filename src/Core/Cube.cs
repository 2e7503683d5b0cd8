using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RubiksSolver.Core;

/// <summary>
/// A cube state: the colour (0..5) of each of the 54 facelets. Facelet i belongs to face i/9;
/// a facelet is solved when its colour equals its face index.
/// </summary>
public sealed class Cube
{
    public readonly byte[] F = new byte[54];

    public Cube()
    {
        for (int i = 0; i < 54; i++)
        {
            F[i] = (byte)(i / 9);
        }
    }

    /// <summary>
    /// Copies the first 54 entries, and a shorter array makes Array.Copy throw.
    /// </summary>
    public Cube(byte[] faces) => Array.Copy(faces, F, 54);

    public Cube Clone() => new(F);

    /// <summary>
    /// One buffer per thread avoids an allocation on every move without sharing the buffer across
    /// threads.
    /// </summary>
    [ThreadStatic]
    private static byte[]? Scratch;

    public void Move(int m)
    {
        var layer = Geo.To[m];
        var t = Scratch ?? (Scratch = new byte[54]);
        // The permutation goes into a separate buffer because doing it in place would overwrite
        // stickers not yet moved.
        for (int i = 0; i < 54; i++)
        {
            // To holds destinations, so the sticker at i lands at layer[i].
            t[layer[i]] = F[i];
        }

        Array.Copy(t, F, 54);
    }

    public void Apply(IEnumerable<int> moves)
    {
        foreach (int m in moves)
        {
            Move(m);
        }
    }

    /// <summary>Does this facelet show its own face's colour.</summary>
    public bool IsSolvedAt(int facelet) => F[facelet] == facelet / 9;

    /// <summary>True if every given facelet shows its own face's colour.</summary>
    public bool IsSolvedAt(int[] facelets)
    {
        foreach (int i in facelets)
        {
            if (F[i] != i / 9)
            {
                return false;
            }
        }

        return true;
    }

    public bool IsSolved()
    {
        for (int i = 0; i < 54; i++)
        {
            if (F[i] != i / 9)
            {
                return false;
            }
        }

        return true;
    }
}
