using System;
using System.Runtime.InteropServices;

namespace QuareLor.CBIOS
{
    /// <summary>
    /// Representation handle for Cryptobox. In case when one 
    /// physical box is attached several handles could be created.
    /// Represent a physical Bellatra Cryptobox.
    /// </summary>
    [Guid("B2936D4F-9E24-487A-9D1F-C719144FBC06")]
    public interface IBoxHandle : IBoxInfo
    {
        /// <summary>
        /// Allow creation of Cryptobox object
        /// </summary>
        ICryptobox Open(int appID);

        /// <summary>
        /// Overload with no application ID; the appID overload picks the application explicitly.
        /// </summary>
        ICryptobox Open();
    }
}
