/*
 * Decoding tree node; leaves carry a symbol, inner nodes branch Left and Right.
 */
namespace App.CryptoboxService
{
    internal sealed class HuffmanNode
    {
        internal bool IsLeaf;
        internal ushort Value;
        internal HuffmanNode Left;
        internal HuffmanNode Right;
    }
}
