using System;
using System.Runtime.InteropServices;
using QuareLor.CBIOS;
using QuareLor;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security;
using System.Security.Cryptography;

namespace QuareLor.Network
{
    /// <summary>
    /// Interface for network scaning. For search and create of the connection 
    /// to the Bellatra License Server
    /// </summary>
    [Guid("dd89372c-e39f-4f05-864a-b3cc2f3d4469")]
	public interface IBellatraNetworkScaner : IDisposable
	{
        /// <summary>
        /// Return Bellatra license network service port
        /// </summary>
        int ScanPort { get; set; }

        /// <summary>
        /// Scan local network for search licence servers
        /// </summary>
		void ScanNetwork();

        /// <summary>
        /// Raised once for each license server found during ScanNetwork.
        /// </summary>
        event EventHandler<ServerInfo> ServerFound;
    }
}
