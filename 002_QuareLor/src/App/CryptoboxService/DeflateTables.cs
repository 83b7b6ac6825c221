using System.Linq;

namespace App.CryptoboxService
{
    /// <summary>
    /// The Huffman tables of the Inflater: code-length order, length and distance bases with their
    /// extra bits, canonical codes from code lengths, and decoding trees (a set bit goes right).
    /// </summary>
    internal static class DeflateTables
    {
        internal static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

        internal static readonly int[] DistanceBase =
        {
            1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769,
            1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
        };

        internal static readonly int[] DistanceExtraBits = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };

        internal static readonly HuffmanTree FixedTree = BuildTree(
            CodesFromLengths(Enumerable.Range(0, 288).Select(s => s < 144 ? 8 : s < 256 ? 9 : s < 280 ? 7 : 8).ToArray()),
            CodesFromLengths(Enumerable.Repeat(5, 30).ToArray()));

        /// <summary>Base length and extra bits of a length symbol (257 to 285).</summary>
        internal static void GetLengthBase(int symbol, out int baseLength, out int extraBits)
        {
            int index = symbol - 257;
            extraBits = index < 8 || index == 28 ? 0 : (index - 4) / 4;
            baseLength = 3;
            for (int i = 0; i < index; i++)
                baseLength += 1 << (i < 8 ? 0 : (i - 4) / 4);
            if (index == 28)
                baseLength = 258;
        }

        internal static IntPair[] CodesFromLengths(int[] lengths)
        {
            var codes = lengths.Select(length => new IntPair { Y = length }).ToArray();
            AssignCodes(codes);
            return codes;
        }

        /// <summary>Gives each symbol its canonical code (X) from the code lengths (Y).</summary>
        internal static void AssignCodes(IntPair[] codes)
        {
            int code = 0;
            for (int length = 1; length <= 15; length++)
            {
                for (int symbol = 0; symbol < codes.Length; symbol++)
                {
                    if (codes[symbol].Y == length)
                        codes[symbol].X = code++;
                }
                code <<= 1;
            }
        }

        internal static HuffmanTree BuildTree(IntPair[] literals, IntPair[] distances)
        {
            return new HuffmanTree { LiteralRoot = BuildRoot(literals), DistanceRoot = BuildRoot(distances) };
        }

        internal static HuffmanNode BuildRoot(IntPair[] codes)
        {
            var root = new HuffmanNode();
            for (int symbol = 0; symbol < codes.Length; symbol++)
            {
                var node = root;
                for (int bit = codes[symbol].Y - 1; bit >= 0; bit--)
                {
                    if (((codes[symbol].X >> bit) & 1) > 0)
                        node = node.Right ?? (node.Right = new HuffmanNode());
                    else
                        node = node.Left ?? (node.Left = new HuffmanNode());
                }
                if (codes[symbol].Y > 0)
                {
                    node.IsLeaf = true;
                    node.Value = (ushort) symbol;
                }
            }
            return root;
        }
    }
}
