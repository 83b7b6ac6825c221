/*
 * Extends the box manager with a server connection: Connect takes the port as an int or a string,
 * Disconnect returns a bool, and ServerName, ServerPort and IsConnected report the connection.
 */
using System;
using System.Runtime.InteropServices;
using QuareLor.CBIOS;
using QuareLor;
using App.CryptoboxService;

namespace QuareLor.Network
{
    /// <summary>
    /// Object-manager for Cryptobox.
    /// </summary>
    [Guid("44c01daf-8551-4e91-acfb-5e3fd32c6f0a")]
    public interface INetworkCBManager : ICryptoboxManager
    {
        string ServerName { get; }

        string ServerPort { get; }

        bool IsConnected { get; }

        [DefaultOverload]
        void Connect(string server, int port);
        
        void Connect(string server, string port);

        bool Disconnect();
    }
}
