/*
 * Runs RSA-style modular exponentiation over byte arrays with BigInteger. The SizedTransform path
 * cuts input into chunks shorter than the modulus, pads each one to the modulus length and emits
 * fixed-length blocks. The BufferTransform path takes whole modulus-length blocks, runs ModPow and
 * passes each result to an unpad delegate. PadToLength and PadLeading serve as pad delegates;
 * ExtractContent and ExtractPayload are the matching checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;

namespace App.CryptoboxService
{
    internal static class BlockTransforms
    {
        internal const int BlockCount = 11;

        internal delegate byte[] SizedTransform(byte[] data, int size);

        internal delegate byte[] BufferTransform(byte[] data);

        static internal byte[] TransformBlock(byte[] exponent, byte[] modulus, byte[] data, SizedTransform pad)
        {
            if (data == null || exponent == null)
                throw new ArgumentNullException();
            return TransformChunks(exponent, modulus, data, pad);
        }

        static internal byte[] TransformSized(byte[] modulus, byte[] data, SizedTransform pad)
        {
            if (data == null)
                throw new ArgumentNullException(StringLookup.Get(18511));
            // The fixed exponent is big-endian bytes near the end of a zero array; the leading
            // zeros do not change the number FromBigEndian reads. The ushort cast assumes a
            // modulus shorter than 65536 bytes.
            ushort length = (ushort)modulus.Length;
            byte[] exponent = new byte[length];
            byte one = (byte)ResourceData.GetInt(1);
            exponent[length - ResourceData.GetInt(2)] = one;
            exponent[length - ResourceData.GetInt(1)] = one;
            return TransformChunks(exponent, modulus, data, pad);
        }

        static private byte[] TransformChunks(byte[] exponent, byte[] modulus, byte[] data, SizedTransform pad)
        {
            int remaining = data.Length;
            // Each plaintext chunk is shorter than the modulus by a headroom from ResourceData,
            // leaving room for padding; TransformChunk checks the same limit.
            int chunkSize = modulus.Length - ResourceData.GetInt(40);
            IEnumerable<byte> result = new byte[ResourceData.GetInt(0)];
            int offset = ResourceData.GetInt(0);
            while (remaining > ResourceData.GetInt(0))
            {
                // The last chunk may be short; remaining then drops below zero and ends the loop.
                // With chunk size c, an input of 2.5c gives chunks of c, c and 0.5c, and three
                // modulus-length blocks as output.
                int count = remaining > chunkSize ? chunkSize : remaining;
                byte[] chunk = new byte[count];
                Array.Copy(data, offset, chunk, ResourceData.GetInt(0), count);
                result = result.Concat(TransformChunk(exponent, modulus, chunk, pad));
                remaining -= chunkSize;
                offset += chunkSize;
            }
            return result.ToArray();
        }

        static private byte[] TransformChunk(byte[] exponent, byte[] modulus, byte[] data, SizedTransform pad)
        {
            ushort length = (ushort)modulus.Length;
            int limit = length - ResourceData.GetInt(40);
            // A chunk over the limit is rejected, and the message reports the modulus size scaled
            // by a ResourceData factor, the limit and the actual length.
            if (data.Length > limit)
                throw new ArgumentOutOfRangeException(StringLookup.Get(18511),
                    string.Format(StringLookup.Get(18546), length * ResourceData.GetInt(10), limit, data.Length));
            // pad must return length bytes, which are read as one big-endian number and raised to
            // the exponent modulo the modulus.
            BigInteger message = FromBigEndian(pad(data, length));
            BigInteger power = FromBigEndian(exponent);
            BigInteger mod = FromBigEndian(modulus);
            BigInteger result = BigInteger.ModPow(message, power, mod);
            // Each encrypted block keeps the modulus length, so the decrypting side can split them.
            byte[] block = ToBigEndian(result);
            byte[] padded = new byte[length];
            // The ModPow result is below the modulus, so its trimmed bytes always fit.
            // Right-aligning them restores the leading zeros: a 255-byte result in a 256-byte
            // block gets one zero in front.
            Array.Copy(block, ResourceData.GetInt(0), padded, length - block.Length, block.Length);
            return padded;
        }

        static internal byte[] ApplyTransform(byte[] exponent, byte[] modulus, byte[] data, BufferTransform unpad)
        {
            if (data == null)
                throw new ArgumentNullException(StringLookup.Get(18641));
            return TransformChunks(exponent, modulus, data, unpad);
        }

        static internal byte[] ApplyTransformChecked(byte[] modulus, byte[] data, BufferTransform unpad)
        {
            if (data == null)
                throw new ArgumentNullException(StringLookup.Get(18641));
            ushort length = (ushort)modulus.Length;
            byte[] exponent = new byte[length];
            byte one = (byte)ResourceData.GetInt(1);
            exponent[length - ResourceData.GetInt(2)] = one;
            exponent[length - ResourceData.GetInt(1)] = one;
            return TransformChunks(exponent, modulus, data, unpad);
        }

        static private byte[] TransformChunks(byte[] exponent, byte[] modulus, byte[] data, BufferTransform unpad)
        {
            int remaining = data.Length;
            IEnumerable<byte> result = new byte[ResourceData.GetInt(0)];
            // Input must be a whole number of modulus-length blocks, because each pass copies a
            // full chunk.
            int chunkSize = modulus.Length;
            // One buffer serves every block; FromBigEndian resizes into a new array, so chunk
            // itself is never reversed.
            byte[] chunk = new byte[chunkSize];
            int offset = ResourceData.GetInt(0);
            while (remaining > ResourceData.GetInt(0))
            {
                Array.Copy(data, offset, chunk, ResourceData.GetInt(0), chunkSize);
                result = result.Concat(TransformChunk(exponent, modulus, chunk, unpad));
                remaining -= chunkSize;
                offset += chunkSize;
            }
            return result.ToArray();
        }

        static private byte[] TransformChunk(byte[] exponent, byte[] modulus, byte[] data, BufferTransform unpad)
        {
            BigInteger message = FromBigEndian(data);
            BigInteger power = FromBigEndian(exponent);
            BigInteger mod = FromBigEndian(modulus);
            BigInteger result = BigInteger.ModPow(message, power, mod);
            return unpad(ToBigEndian(result));
        }

        static private BigInteger FromBigEndian(byte[] bytes)
        {
            // Array.Resize copies into a new, longer array whose added bytes are zero, leaving the
            // caller's array unchanged. The reversal turns the bytes into the little-endian order
            // that the BigInteger constructor reads.
            Array.Resize(ref bytes, bytes.Length + ResourceData.GetInt(1));
            Array.Reverse(bytes, ResourceData.GetInt(0), bytes.Length - ResourceData.GetInt(1));
            return new BigInteger(bytes);
        }

        static private byte[] ToBigEndian(BigInteger value)
        {
            // ToByteArray is little-endian and can end in high-order zero bytes. These are trimmed
            // before reversing, so the result can be shorter than the modulus.
            byte[] bytes = value.ToByteArray();
            int length = bytes.Length;
            while (bytes[length - ResourceData.GetInt(1)] == 0)
                length = length - ResourceData.GetInt(1);
            Array.Resize(ref bytes, length);
            Array.Reverse(bytes);
            return bytes;
        }

        static internal byte[] PadToLength(byte[] data, int length)
        {
            // Builds header bytes at fixed positions, a run of one filler value, a byte left zero
            // and then data right-aligned at the end. One header byte stores data.Length, which
            // wraps above 255.
            byte[] padded = new byte[length];
            padded[ResourceData.GetInt(0)] = (byte)ResourceData.GetInt(0);
            padded[ResourceData.GetInt(1)] = (byte)ResourceData.GetInt(1);
            padded[ResourceData.GetInt(4)] = (byte)data.Length;
            // Stops short of the data, so the byte just before it keeps the zero from new byte[];
            // both extract methods require that zero after the filler run.
            for (int index = ResourceData.GetInt(2); index < length - data.Length - ResourceData.GetInt(1); index += ResourceData.GetInt(1))
                padded[index] = (byte)ResourceData.GetInt(45);
            Array.Copy(data, ResourceData.GetInt(0), padded, padded.Length - data.Length, data.Length);
            return padded;
        }

        static internal byte[] PadLeading(byte[] data, int length)
        {
            // Uses the same layout as PadToLength but with a different type marker and no length
            // byte; ExtractPayload checks it.
            byte[] padded = new byte[length];
            padded[ResourceData.GetInt(0)] = (byte)ResourceData.GetInt(0);
            padded[ResourceData.GetInt(1)] = (byte)ResourceData.GetInt(4);
            for (int index = ResourceData.GetInt(4); index < length - data.Length - ResourceData.GetInt(1); index += ResourceData.GetInt(1))
                padded[index] = (byte)ResourceData.GetInt(45);
            Array.Copy(data, ResourceData.GetInt(0), padded, padded.Length - data.Length, data.Length);
            return padded;
        }

        static internal byte[] ExtractPayload(byte[] data)
        {
            // The leading zero byte of the block is already gone: ToBigEndian drops it.
            int position = ResourceData.GetInt(0);
            byte blockType = data[position++];
            if (blockType != ResourceData.GetInt(4))
                throw new CryptographicException(StringLookup.Get(18683));
            // Skips the filler run; the first byte that differs must be zero, or the block is
            // rejected.
            while (data[position] == ResourceData.GetInt(45))
                position = position + ResourceData.GetInt(1);
            if (data[position++] != 0)
                throw new CryptographicException(StringLookup.Get(20247));
            // Everything after the zero separator is the payload.
            byte[] payload = new byte[data.Length - position];
            Array.Copy(data, position, payload, ResourceData.GetInt(0), payload.Length);
            return payload;
        }

        static internal byte[] ExtractContent(byte[] data)
        {
            int position = ResourceData.GetInt(0);
            // This marker value is the same ResourceData value that PadToLength stores in its
            // header.
            if (data[position++] != ResourceData.GetInt(1))
                throw new CryptographicException(StringLookup.Get(20237));
            // The do-while advances once before its first test, so the byte after the marker is
            // skipped whatever its value.
            do
            {
                position = position + ResourceData.GetInt(1);
            } while (data[position] == ResourceData.GetInt(45));
            if (data[position++] != 0)
                throw new CryptographicException(StringLookup.Get(20247));
            // The recorded header byte must equal the length of the content that remains, so
            // content that comes back longer or shorter is rejected.
            if (data[ResourceData.GetInt(1)] != data.Length - position)
                throw new CryptographicException(StringLookup.Get(20285));
            byte[] content = new byte[data.Length - position];
            Array.Copy(data, position, content, ResourceData.GetInt(0), content.Length);
            return content;
        }
    }
}
