/*
 * Decodes a compressed stream block by block into plain bytes. CopyStream drives a DeflateDecoder,
 * whose Read pulls a block header and then block data on demand. BitInput supplies bits least
 * significant first and counts the bits it has consumed. OutputWindow keeps recent output so
 * back-references can copy from it. A match that does not fit the caller's buffer is carried over
 * in copyLength and copyDistance and finished on the next Read, so decoding can pause and resume
 * at any output byte.
 */
namespace App.CryptoboxService
{
    using System;
    using System.IO;

    internal sealed class Inflater
    {
        /// <summary>
        /// Decodes all of input into output in 4 KB chunks; Read returns zero only once the last
        /// block is exhausted, which ends the loop.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[0x1000];
            DeflateDecoder decoder = new DeflateDecoder(input);
            while (true)
            {
                int read = decoder.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                {
                    break;
                }
                output.Write(buffer, 0, read);
            }
        }

        public sealed class DeflateDecoder
        {
            private BitInput input;
            private HuffmanTree tree;
            /// <summary>
            /// Set from the first header bit; once true, the next header request reports the end
            /// instead of reading more bits.
            /// </summary>
            private bool lastBlock;
            /// <summary>
            /// Bytes still to copy from the current stored block.
            /// </summary>
            private int storedRemaining;
            /// <summary>
            /// Input bit positions at the start of the current header and after the latest header
            /// or data read.
            /// </summary>
            private long blockStart;
            private long blockEnd;
            private bool finished;
            /// <summary>
            /// Bytes of a back-reference not yet written because the caller's buffer filled;
            /// CopyMatch resumes them on the next Read using copyDistance.
            /// </summary>
            private int copyLength;
            /// <summary>
            /// True once a Huffman-coded block has decoded its end symbol; stored blocks set it at
            /// once so their data never goes down the Huffman branch.
            /// </summary>
            private bool endOfBlock;
            /// <summary>
            /// Ring buffer of recent output that matches copy from; its size also caps the accepted
            /// distance.
            /// </summary>
            private OutputWindow window = new OutputWindow(0x8001);
            /// <summary>
            /// Negative means a new block header must be read before more data.
            /// </summary>
            private int blockType = -1;
            private int copyDistance = -1;

            public DeflateDecoder(Stream input)
            {
                this.input = new BitInput(input);
            }

            /// <summary>
            /// Fills up to count bytes, crossing block boundaries as needed; it returns fewer than
            /// count only once the last block is used up, and 0 on every call after that.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                if (count == 0)
                {
                    return 0;
                }
                if (this.finished)
                {
                    return 0;
                }
                int total = 0;
                while (total < count)
                {
                    // ReadBlockHeader reports false only after the final block has been consumed,
                    // which marks the decoder finished.
                    while ((this.blockType < 0) && !this.finished)
                    {
                        this.finished = !this.ReadBlockHeader();
                    }
                    if (this.finished)
                    {
                        break;
                    }
                    int read = this.ReadBlockData(buffer, offset + total, count - total);
                    if (read > 0)
                    {
                        total += read;
                    }
                    else
                    {
                        // A block that yields nothing more is done, so the next pass reads a new
                        // header; a Huffman block that hit its end symbol mid-call still returned
                        // data and reaches this point on the next pass.
                        this.blockType = -1;
                    }
                }
                return total;
            }

            private bool ReadBlockHeader()
            {
                if (this.lastBlock)
                {
                    return false;
                }
                // Positions are in bits; the header is one final-block bit followed by a three-bit
                // type.
                this.blockStart = this.input.position;
                this.lastBlock = this.input.ReadBits(1) > 0;
                this.blockType = this.input.ReadBits(3);
                if (this.blockType == 4)
                {
                    // The stored length starts on a byte boundary, so the rest of the current byte
                    // is dropped first.
                    this.input.AlignToByte();
                    // The 16-bit byte count is read XORed with a fixed mask; no tree applies, and
                    // endOfBlock is set so ReadBlockData takes only the stored path.
                    this.storedRemaining = this.input.ReadBits(0x10) ^ 0x9fdf;
                    this.tree = null;
                    this.endOfBlock = true;
                }
                else if (this.blockType == 1)
                {
                    this.storedRemaining = 0;
                    this.tree = DeflateTables.FixedTree;
                    this.endOfBlock = false;
                }
                else if (this.blockType == 2)
                {
                    IntPair[] literals;
                    IntPair[] distances;
                    // Dynamic blocks carry their own code lengths, from which both trees are
                    // built.
                    this.ReadDynamicTrees(this.input, out literals, out distances);
                    this.storedRemaining = 0;
                    this.tree = DeflateTables.BuildTree(literals, distances);
                    this.endOfBlock = false;
                }
                this.blockEnd = this.input.position;
                return true;
            }

            private int ReadBlockData(byte[] buffer, int offset, int count)
            {
                int start = offset;
                // Stored bytes go straight into the caller's buffer and also into the window, so
                // later matches can reach them.
                if (this.blockType == 4)
                {
                    if (this.storedRemaining > 0)
                    {
                        int chunk = Math.Min(count, this.storedRemaining);
                        this.input.ReadBytes(buffer, offset, chunk);
                        this.window.PutBytes(buffer, offset, chunk);
                        this.storedRemaining -= chunk;
                        count -= chunk;
                        offset += chunk;
                    }
                }
                else if (!this.endOfBlock)
                {
                    // Finish a match left over from the previous call first; if it fills the
                    // buffer, count drops to 0 and the loop below is skipped.
                    if (this.copyLength > 0)
                    {
                        this.CopyMatch(buffer, ref offset, ref count);
                    }
                    while (count > 0)
                    {
                        int symbol = DecodeSymbol(this.input, this.tree.LiteralRoot);
                        // Symbol 256 ends the block; the flag stays set, so the next call returns
                        // 0 and Read moves on to the next header.
                        this.endOfBlock = symbol == 0x100;
                        if (this.endOfBlock)
                        {
                            break;
                        }
                        if (symbol < 0x100)
                        {
                            buffer[offset++] = (byte) symbol;
                            this.window.PutByte((byte) symbol);
                            count--;
                        }
                        else if (symbol <= 0x11d)
                        {
                            // Symbols 257 to 285 are lengths, each followed by its extra bits and
                            // then a distance code.
                            int length = DecodeLength(this.input, symbol);
                            int distance = DecodeDistance(this.input, this.tree.DistanceRoot);
                            // A distance of zero or beyond the window size cannot be copied and is
                            // rejected.
                            if ((distance <= 0) || (distance > this.window.size))
                            {
                                throw new InvalidDataException();
                            }
                            // Stored on the instance so CopyMatch can stop partway when count runs
                            // out and resume on the next call.
                            this.copyDistance = distance;
                            this.copyLength = length;
                            this.CopyMatch(buffer, ref offset, ref count);
                        }
                    }
                }
                this.blockEnd = this.input.position;
                // Bytes written in this call; 0 tells Read that the block is finished.
                return offset - start;
            }

            /// <summary>
            /// When the distance is shorter than the length, the source overlaps the output, so the
            /// distance-long history is repeated: with distance 2, length 7 and history "ab", three
            /// whole copies and then one byte give "abababa". The window is fed each piece as it is
            /// written.
            /// </summary>
            private void CopyMatch(byte[] buffer, ref int offset, ref int count)
            {
                int remaining = Math.Min(this.copyLength, count);
                // Only distance bytes exist before the copy point, which keeps ReadHistory behind
                // the write position.
                byte[] history = this.window.ReadHistory(this.copyDistance, Math.Min(remaining, this.copyDistance));
                // Both counters drop up front; any part of the match beyond count stays in
                // copyLength for the next call.
                count -= remaining;
                this.copyLength -= remaining;
                while (remaining > history.Length)
                {
                    Array.Copy(history, 0, buffer, offset, history.Length);
                    offset += history.Length;
                    remaining -= history.Length;
                    this.window.PutBytes(history, 0, history.Length);
                }
                Array.Copy(history, 0, buffer, offset, remaining);
                offset += remaining;
                this.window.PutBytes(history, 0, remaining);
            }

            /// <summary>
            /// Decodes and discards count bytes; returns true if that many were available and false
            /// if the stream ended first. A count of zero or less returns true without reading.
            /// </summary>
            public bool SkipBytes(int count)
            {
                byte[] buffer = new byte[0x400];
                int read;
                while ((count > 0) && ((read = this.Read(buffer, 0, Math.Min(0x400, count))) > 0))
                {
                    count -= read;
                }
                return count <= 0;
            }

            public void DiscardAll()
            {
                byte[] buffer = new byte[0x400];
                while (this.Read(buffer, 0, 0x400) > 0)
                {
                }
            }

            /// <summary>
            /// Walks from the root, taking Right on a 1 bit and Left on a 0, until it reaches a
            /// leaf; a missing child means the bits match no code. A root that is itself a leaf
            /// returns its value without consuming any bits.
            /// </summary>
            private static int DecodeSymbol(BitInput input, HuffmanNode node)
            {
                while (!node.IsLeaf)
                {
                    node = (input.ReadBits(1) > 0) ? node.Right : node.Left;
                    if (node == null)
                    {
                        throw new InvalidDataException();
                    }
                }
                return node.Value;
            }

            /// <summary>
            /// The symbol selects a base and an extra-bit count from the tables; the extra bits are
            /// added to the base.
            /// </summary>
            private static int DecodeLength(BitInput input, int symbol)
            {
                int baseLength;
                int extraBits;
                DeflateTables.GetLengthBase(symbol, out baseLength, out extraBits);
                if (extraBits > 0)
                {
                    return baseLength + input.ReadBits(extraBits);
                }
                return baseLength;
            }

            /// <summary>
            /// Same scheme as lengths: the decoded distance code indexes the base and extra-bit
            /// tables.
            /// </summary>
            private static int DecodeDistance(BitInput input, HuffmanNode root)
            {
                int code = DecodeSymbol(input, root);
                int baseDistance = DeflateTables.DistanceBase[code];
                int extraBits = DeflateTables.DistanceExtraBits[code];
                if (extraBits <= 0)
                {
                    return baseDistance;
                }
                int extra = input.ReadBits(extraBits);
                return baseDistance + extra;
            }

            /// <summary>
            /// Header counts: 5 bits plus 257 literal/length codes (at most 288), 5 bits plus 1
            /// distance codes (at most 32), 4 bits plus 4 code-length codes (at most 19).
            /// </summary>
            private void ReadDynamicTrees(BitInput input, out IntPair[] literals, out IntPair[] distances)
            {
                int literalCount = input.ReadBits(5) + 0x101;
                int distanceCount = input.ReadBits(5) + 1;
                int codeLengthCount = input.ReadBits(4) + 4;
                // Code-length code lengths arrive in CodeLengthOrder order; entries past
                // codeLengthCount stay 0 and get no code.
                int[] order = DeflateTables.CodeLengthOrder;
                int[] codeLengthLengths = new int[0x13];
                for (int i = 0; i < codeLengthCount; i++)
                {
                    codeLengthLengths[order[i]] = input.ReadBits(3);
                }
                IntPair[] codeLengthCodes = DeflateTables.CodesFromLengths(codeLengthLengths);
                HuffmanNode codeLengthTree = DeflateTables.BuildRoot(codeLengthCodes);
                // Both length tables are decoded as one run, so a repeat can span from the last
                // literal length into the distance lengths.
                int[] lengths = ReadCodeLengths(input, codeLengthTree, literalCount + distanceCount);
                // Each element's Y takes its length, and AssignCodes then derives the codes from
                // those lengths.
                literals = new IntPair[literalCount];
                for (int i = 0; i < literalCount; i++)
                {
                    literals[i].Y = lengths[i];
                }
                DeflateTables.AssignCodes(literals);
                distances = new IntPair[distanceCount];
                for (int i = 0; i < distanceCount; i++)
                {
                    distances[i].Y = lengths[i + literalCount];
                }
                DeflateTables.AssignCodes(distances);
            }

            /// <summary>
            /// Symbols 0 to 15 are lengths themselves; 16 repeats the previous length 3 to 6 times,
            /// 17 leaves 3 to 10 zeros and 18 leaves 11 to 138, the zeros being the array's default
            /// values.
            /// </summary>
            private static int[] ReadCodeLengths(BitInput input, HuffmanNode tree, int count)
            {
                int[] lengths = new int[count];
                for (int i = 0; i < count; i++)
                {
                    int symbol = DecodeSymbol(input, tree);
                    if (symbol < 0x10)
                    {
                        lengths[i] = symbol;
                    }
                    else if (symbol == 0x10)
                    {
                        int repeat = input.ReadBits(2) + 3;
                        // A repeat needs a previous length and must fit in the table.
                        if ((i == 0) || (i + repeat > count))
                        {
                            throw new InvalidDataException();
                        }
                        for (int j = 0; j < repeat; j++)
                        {
                            lengths[i + j] = lengths[i - 1];
                        }
                        // The loop's own increment supplies the last step: with extra bits of
                        // value 2, repeat is 5, so i advances by 4 here and 1 in the loop, and
                        // five slots are filled.
                        i += repeat - 1;
                    }
                    else if (symbol == 0x11)
                    {
                        int zeros = input.ReadBits(3) + 3;
                        i += zeros - 1;
                    }
                    else if (symbol == 0x12)
                    {
                        int zeros = input.ReadBits(7) + 11;
                        i += zeros - 1;
                    }
                }
                return lengths;
            }
        }

        /// <summary>
        /// Between calls fewer than 8 unread bits stay buffered and bitIndex stays below 8, so
        /// AlignToByte drops only the rest of a partly read byte.
        /// </summary>
        private sealed class BitInput
        {
            private uint buffer;
            private int bitIndex;
            private int bitCount;
            private Stream stream;
            /// <summary>
            /// Bits consumed so far, not bytes.
            /// </summary>
            internal long position;

            internal BitInput(Stream stream)
            {
                this.stream = stream;
            }

            internal int ReadBits(int count)
            {
                this.position += count;
                // Bits still to load; each new byte goes above the buffered bits, so stream byte
                // order becomes increasing bit order.
                int needed = count - (this.bitCount - this.bitIndex);
                while (needed > 0)
                {
                    // ReadByte returns -1 at the end of the stream, and the checked conversion
                    // then throws OverflowException.
                    this.buffer |= checked((uint) this.stream.ReadByte()) << this.bitCount;
                    this.bitCount += 8;
                    needed -= 8;
                }
                // Shift off consumed bits and mask to count: with bitIndex 3 and count 5, bits 3
                // to 7 come back as a value from 0 to 31. For counts up to 16 the buffer needs at
                // most 30 bits.
                int result = (int) (this.buffer >> this.bitIndex) & ((1 << count) - 1);
                this.bitIndex += count;
                // When every loaded bit is used, reset; otherwise drop a fully consumed byte once
                // bitIndex reaches 8.
                if (this.bitCount == this.bitIndex)
                {
                    this.bitIndex = this.bitCount = 0;
                    this.buffer = 0;
                }
                else if (this.bitIndex >= 8)
                {
                    this.buffer >>= this.bitIndex;
                    this.bitCount -= this.bitIndex;
                    this.bitIndex = 0;
                }
                return result;
            }

            internal void AlignToByte()
            {
                if (this.bitCount != this.bitIndex)
                {
                    // Discarded bits still count as consumed.
                    this.position += this.bitCount - this.bitIndex;
                }
                this.bitCount = this.bitIndex = 0;
                this.buffer = 0;
            }

            /// <summary>
            /// Reads bypass the bit buffer, so this must only follow AlignToByte. A stream may hand
            /// out fewer bytes than asked, so it is read until count bytes have come; one that ends
            /// first throws.
            /// </summary>
            internal void ReadBytes(byte[] data, int offset, int count)
            {
                while (count > 0)
                {
                    int read = this.stream.Read(data, offset, count);
                    if (read <= 0)
                    {
                        throw new EndOfStreamException();
                    }
                    // Position counts bits, so each byte adds eight.
                    this.position += read << 3;
                    offset += read;
                    count -= read;
                }
            }
        }

        /// <summary>
        /// Circular buffer of the last size output bytes; position is where the next byte goes, so
        /// the newest byte sits just before it.
        /// </summary>
        private sealed class OutputWindow
        {
            private byte[] buffer;
            private int position;
            internal int size;
            internal long totalWritten;

            internal OutputWindow(int size)
            {
                this.size = size;
                this.buffer = new byte[size];
            }

            internal void PutByte(byte value)
            {
                this.buffer[this.position++] = value;
                if (this.position >= this.size)
                {
                    this.position = 0;
                }
                this.totalWritten++;
            }

            internal void PutBytes(byte[] data, int offset, int count)
            {
                this.totalWritten += count;
                // Only the last size bytes of a long write survive; they fill the buffer in order,
                // with position back at 0.
                if (count >= this.size)
                {
                    Array.Copy(data, offset + count - this.size, this.buffer, 0, this.size);
                    this.position = 0;
                    return;
                }
                // Wrapping write: with size 10, position 8 and count 5, two bytes go to slots 8
                // and 9, three to slots 0 to 2, and position ends at 3.
                if (this.position + count > this.size)
                {
                    int first = this.size - this.position;
                    int rest = this.position + count - this.size;
                    Array.Copy(data, offset, this.buffer, this.position, first);
                    Array.Copy(data, offset + first, this.buffer, 0, rest);
                    this.position = rest;
                    return;
                }
                Array.Copy(data, offset, this.buffer, this.position, count);
                this.position += count;
                if (this.position == this.size)
                {
                    this.position = 0;
                }
            }

            /// <summary>
            /// Returns length bytes starting distance bytes before position; the caller keeps
            /// length no greater than distance and distance no greater than size.
            /// </summary>
            internal byte[] ReadHistory(int distance, int length)
            {
                byte[] result = new byte[length];
                if (this.position >= distance)
                {
                    Array.Copy(this.buffer, this.position - distance, result, 0, length);
                    return result;
                }
                // The start lies before the wrap: with size 10, position 2, distance 5 and length
                // 4, tail is 3, so slots 7 to 9 are copied and then slot 0.
                int tail = distance - this.position;
                if (tail < length)
                {
                    Array.Copy(this.buffer, this.size - tail, result, 0, tail);
                    Array.Copy(this.buffer, 0, result, tail, length - tail);
                }
                else
                {
                    Array.Copy(this.buffer, this.size - tail, result, 0, length);
                }
                return result;
            }
        }
    }
}
