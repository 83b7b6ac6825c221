using System;
using System.Runtime.InteropServices;

namespace QuareLor.CBIOS
{
    /// <summary>
    /// An RSA key pair for the key slots of a CbuSc box: Modulus and the private Exponent, big-endian;
    /// the public exponent is 65537.
    /// </summary>
    [Guid("2C4A3B5E-7D1F-4E8A-9B60-3F2D1C0E5A47")]
    public interface ICbuScRsaKey : IBellatraRsaKey
    {
    }
}
