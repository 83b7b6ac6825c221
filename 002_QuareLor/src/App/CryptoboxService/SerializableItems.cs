/*
 * Declares abstract contracts for items written to a BinaryWriter or a byte array, and for items
 * read back with a reported size.
 */
using System.IO;

namespace App.CryptoboxService
{
    internal abstract class WritableItem
    {
        internal ErrorCode Owner
        {
            set; get;
        }

        internal abstract void WriteTo(BinaryWriter stream);

        internal abstract byte[] ToBytes();
    }

    internal abstract class ReadableItem
    {
        internal abstract void ReadFrom(BinaryReader stream);

        internal abstract void ReadFrom(byte[] stream);

        internal abstract int GetSize();

        /// <summary>
        /// The default ignores the item's contents; the result depends only on ResourceData.
        /// </summary>
        internal virtual bool IsEmpty()
        {
            return ResourceData.GetInt(0) != 0;
        }
    }
}
