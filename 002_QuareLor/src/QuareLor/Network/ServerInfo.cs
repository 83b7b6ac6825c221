using System;
using System.Net.Sockets;
using System.Diagnostics.Contracts;

namespace QuareLor.Network
{
    /// <summary>
    /// This class contains information about a SmartOS server that was discovered by the
    /// network scanner.
    /// </summary>
    public sealed class ServerInfo : EventArgs
    {
        #region Constructor - Destructor
        /// <summary>
        /// Values are stored as given; null or negative arguments are not checked.
        /// </summary>
        public ServerInfo(String Name, Int32 Port, Int32 BoxCount)
        {
            this.Name = Name;
            this.Port = Port;
            this.BoxCount = BoxCount;
        }
        #endregion Constructor - Destructor

        #region properties
        
        /// <summary>
        /// The name of the SmartOS server which was found on the network.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// The port of the SmartOS server which was found on the network.
        /// </summary>
        public Int32 Port { get; private set; }

        /// <summary>
        /// The number of boxes available on the SmartOS server which was found on the network.
        /// </summary>
        public Int32 BoxCount { get; private set; }
        
        #endregion properties
    }
}
