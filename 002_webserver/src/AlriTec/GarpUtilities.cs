/*
 * Small helpers for arrays and binary readers: fill a range of an array, advance a reader by
 * discarding bytes, and read whatever remains in a memory-backed reader.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Runtime.CompilerServices;
namespace AlriTec;
public static class GarpUtilities
{
    public static void Fill(this Array x, int start, int end, object y)
    {
        // Start is inclusive and end exclusive; SetValue throws if y cannot be stored in the
        // array's element type.
        for (int k = start; k < end; k++)
            x.SetValue(y, k);
    }
    public static void skip(BinaryReader _in, int bytesToSkip)
    {
        byte[] _ = new byte[bytesToSkip];
        _in.Read(_, 0, bytesToSkip);
    }
    public static byte[] readAllAvailableBytes(BinaryReader stream)
    {
        // The cast throws InvalidCastException if the reader is not backed by a MemoryStream.
        MemoryStream ms = (MemoryStream)stream.BaseStream;
        int pos = (int)ms.Position;
        // Sized from the current position to the end, e.g. Length 100 and Position 40 give 60
        // bytes.
        byte[] remaining = new byte[(int)ms.Length - pos];
        stream.Read(remaining, 0, remaining.Length);
        return remaining;
    }
}
