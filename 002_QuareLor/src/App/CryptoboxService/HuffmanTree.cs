/*
 * Pairs the literal/length and distance decoding trees used by one block.
 */
namespace App.CryptoboxService
{
    internal sealed class HuffmanTree
    {
        internal HuffmanNode LiteralRoot;
        internal HuffmanNode DistanceRoot;
    }
}
