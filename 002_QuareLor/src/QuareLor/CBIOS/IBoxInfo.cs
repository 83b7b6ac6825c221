using System;
using System.Runtime.InteropServices;

namespace QuareLor.CBIOS
{
    /// <summary>
    /// Interface for accessing information about the Bellatra Cryptobox 
    /// </summary>
    [Guid("F6F3364C-B931-40C3-A2EA-9351ADF20E00")]
	public interface IBoxInfo
{
        /// <summary>
        /// Return type of the Bellatra Cryptobox
        /// </summary>
        BoxType BoxType { get; }
    
        /// <summary>
        /// Return the internal name of the physical Cryptobox.
        /// Generating by firmware on the box-request
        /// </summary>
        int BoxName { get; }

        /// <summary>
        /// Physical box test string
        /// Box consist physical label, filled in the time of production
        /// </summary>
        byte[] Label { get; }

        /// <summary>
        /// Return physical Cryptobox firmware version
        /// </summary>
        BoxVersion FirmwareVersion { get; }

        /// <summary>
        /// Return model of physical Cryptobox
        /// </summary>
        BoxModelInfo ModelInfo { get; }

        /// <summary>
        /// Return physical box memory capacity
        /// </summary>
        BoxRAMSize MemorySize { get; }

        /// <summary>
        /// Return ID of developer for in-house Cryptobox.
        /// Return zero for developer Cryptobox
        /// </summary>
        int DeveloperID { get; }

        /// <summary>
        /// Return CBIOS version
        /// </summary>
        int CbiosVersion { get; }

        /// <summary>
        /// Reports which login, user or admin, is active on the box.
        /// </summary>
        BoxLoginInfo LoginInfo { get; }

        /// <summary>
        /// Raw serial bytes, apart from the numeric BoxName.
        /// </summary>
        byte[] SerialNumber { get; }

        /// <summary>
        /// Return true for MPI-Box and false for standard Cryptobox 
        /// </summary>
        bool IsMPI { get; }

        /// <summary>
        /// Matches the LOCK access rights in CbuScKeyAccess, where a key is usable only while the
        /// application does not lock the box.
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// Location of the box; a network manager can expose boxes as well as local ones.
        /// </summary>
        Uri GetURI();

        /// <summary>
        /// Returns the manager this box belongs to, so more boxes can be opened through it.
        /// </summary>
        ICryptoboxManager GetCryptoboxManager();
    }
}
