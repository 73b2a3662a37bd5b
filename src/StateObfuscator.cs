/// <summary>
/// Class for obfuscating state bytes
/// </summary>
using UnityEngine;
using System;
using System.IO;

public class StateObfuscator
{
    public enum ObfuscatorType
    {
        XOR,
        AES
    }

    /// <summary>
    /// The key must be at least 12 bytes long and a multiple of 4, so it splits into at least three
    /// whole ints.
    /// </summary>
    private const int MIN_XOR_KEY_LENGTH = 12;
    private const uint MARK_XOR = 0xFD000000;
    private const uint NARK_AES = 0xFE000000;
    private int[] _key;

    public StateObfuscator(byte[] key)
    {
        if (key == null || key.Length < MIN_XOR_KEY_LENGTH || (key.Length % 4 != 0))
        {
            throw new ArgumentException(
                string.Format("Key length must be minimum {0} bytes and be a multiply of 4", MIN_XOR_KEY_LENGTH));
        }

        // BinaryReader reads little-endian, so a 16-byte key becomes 4 ints.
        var keyReader = new BinaryReader(new MemoryStream(key));
        var length = keyReader.BaseStream.Length / 4;
        _key = new int[length];
        for (int i = 0; i < length; ++i)
        {
            _key[i] = keyReader.ReadInt32();
        }
    }

    public byte[] Obfuscate(byte[] bytes, ObfuscatorType type)
    {
        switch (type)
        {
            case ObfuscatorType.XOR:
                var reader = new BinaryReader(new MemoryStream(bytes));
                return ObfuscateXOR(reader);
            case ObfuscatorType.AES:
                break;
        }
        return bytes;
    }

    public byte[] Deobfuscate(byte[] bytes)
    {
        var reader = new BinaryReader(new MemoryStream(bytes));
        // Check header
        uint mark = reader.ReadUInt32();
        // Data without the header mark is returned unchanged, so unmasked bytes pass straight
        // through; the input must be at least 4 bytes for ReadUInt32.
        if (mark != MARK_XOR)
        {
            return bytes;
        }
        return DeobfuscateXOR(reader);
    }

    private byte[] ObfuscateXOR(BinaryReader reader)
    {
        long length = reader.BaseStream.Length - reader.BaseStream.Position;
        // 4 extra bytes hold the header: 10 input bytes give a 14-byte result.
        var bytes = new byte[length + 4];
        var writer = new BinaryWriter(new MemoryStream(bytes));
        writer.Write(MARK_XOR);
        DoXOR(reader, writer);
        return bytes;
    }

    private byte[] DeobfuscateXOR(BinaryReader reader)
    {
        long length = reader.BaseStream.Length - reader.BaseStream.Position;
        // The header has already been read, so the result is the input minus 4 bytes.
        var bytes = new byte[length];
        var writer = new BinaryWriter(new MemoryStream(bytes));
        DoXOR(reader, writer);
        return bytes;
    }

    private void DoXOR(BinaryReader reader, BinaryWriter output)
    {
        int keyIndex = 0;
        const int intSize = 4;
        // The loop follows the output length, so the reader must hold exactly as many bytes as
        // remain to be written.
        var length = output.BaseStream.Length;
        while (output.BaseStream.Position < length)
        {
            // Each 4-byte block uses the next key word, wrapping around, so block i uses _key[i %
            // n].
            var fraction = _key[keyIndex++ % _key.Length];
            var idx = output.BaseStream.Position;
            var remainingByteCount = length - idx;
            // The test is strictly greater than 4, so a final block of 4 bytes or fewer goes
            // through the byte loop. For 10 input bytes, masking writes ints at output positions 4
            // and 8 and two bytes from 12; unmasking writes ints at 0 and 4 and two bytes from 8.
            // Both use key words 0, 1 and 2, so the two directions match.
            if (remainingByteCount > intSize)
            {
                output.Write(fraction ^ reader.ReadInt32());
            }
            else
            {
                for (var i = idx; i < length; ++i)
                {
                    byte b = (byte)(fraction ^ reader.ReadByte());
                    output.Write(b);
                    // Each byte takes the next-lowest byte of the key word, matching how a
                    // little-endian int XOR would line up; for at most 4 bytes the sign bits from
                    // the arithmetic shift are never used.
                    fraction >>= 8;
                }
            }
        }
    }
}
