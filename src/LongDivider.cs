/*
 * Overlays one 8-byte value so the same bits read as a long, two ints, four shorts or eight bytes,
 * and writing any field changes the others.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 8)]
public struct LongDivider
{ // Size: 8byte
    [FieldOffset(0)] public long dLong;
    /// <summary>
    /// On little-endian hardware, dLong = 0x0000000100000002 gives dIntL 2 and dIntH 1.
    /// </summary>
    [FieldOffset(0)] public int dIntL;
    [FieldOffset(4)] public int dIntH;
    [FieldOffset(0)] public short dShort0;
    [FieldOffset(2)] public short dShort1;
    [FieldOffset(4)] public short dShort2;
    [FieldOffset(6)] public short dShort3;
    [FieldOffset(0)] public byte dByte0;
    [FieldOffset(1)] public byte dByte1;
    [FieldOffset(2)] public byte dByte2;
    [FieldOffset(3)] public byte dByte3;
    [FieldOffset(4)] public byte dByte4;
    [FieldOffset(5)] public byte dByte5;
    [FieldOffset(6)] public byte dByte6;
    [FieldOffset(7)] public byte dByte7;
}
