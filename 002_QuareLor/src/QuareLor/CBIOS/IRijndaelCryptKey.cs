/*
 * Holds a Rijndael key and IV as settable byte arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace QuareLor.CBIOS
{
    [Guid("85ADF5CD-6A3A-4BBF-9206-F1E705E13D2F")]
    public interface IRijndaelCryptKey
    {
         byte[] Key { get; set; }
         byte[] IV { get; set; } 
    }
}
