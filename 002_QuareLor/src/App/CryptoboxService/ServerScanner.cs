/*
 * Discovers servers by broadcasting a request through a UDP listener on the scan port and raising
 * ServerFound for each answer. ScanNetwork resets the set of GUIDs seen so far and starts
 * ScanNetworkAsync on the thread pool. ScanNetworkAsync broadcasts and keeps IsScanning true for
 * one timeout while OnReceipt callbacks arrive. OnReceipt and Dispose share seenServers under one
 * lock. Changing ScanPort replaces the listener.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Diagnostics.Contracts;
using System.Collections.Generic;
using QuareLor;
using QuareLor.Network;

namespace App.CryptoboxService
{
    /// <summary>
    /// This class broadcasts a discovery request on the network and reports each
    /// SmartOS server that answers through the <see cref="ServerFound"/> event.
    /// </summary>
    class ServerScanner : IBellatraNetworkScaner, IDisposable
    {
        #region Constructor - Destructor
        internal ServerScanner()
        {
            // The starting port comes from the resource table rather than from a caller; ScanPort
            // can change it later.
            this.scanPort = ResourceData.GetInt(53);
            // Replies are awaited this long (ms) after sending.
            this.timeout = 1000;
            this.listener = new UdpListener(this.scanPort, this.timeout);
            this.seenServers = new HashSet<Guid>();
        }
        #endregion Constructor - Destructor

        #region event
        public event EventHandler<ServerInfo> ServerFound;
        #endregion event

        #region field
        private Int32 scanPort;
        private readonly Int32 timeout;
        
        private HashSet<Guid> seenServers;
        private readonly object gate = new object();
        private UdpListener listener;
        #endregion field

        #region properties
        public Int32 ScanPort
        {
            get { return this.scanPort; }
            set
            {
                // Setting the same port returns early, so the listener is not rebuilt for nothing.
                if (value == this.scanPort)
                    return;

                this.scanPort = value;
                this.OnPropertyChanged("ScanPort");
            }
        }

        internal Boolean IsScanning { get; private set; }
        #endregion properties

        #region methods
        public void ScanNetwork()
        {
            lock (this.gate)
                this.seenServers.Clear();
            // The scan is not awaited, so ScanNetwork returns at once and results reach the caller
            // only through ServerFound.
            Task.Run(() => this.ScanNetworkAsync());
        }

        internal
        async Task ScanNetworkAsync()
        {
            this.IsScanning = true;

            var request = new BroadcastRequest<TimeStamp>();
            var stamp = default(TimeStamp);
            stamp.LowPart = 1;
            stamp.HighPart = 1;
            request.SetValue(stamp);

            var response = new BroadcastResponse<KeyBlob>(this.OnReceipt);
            try
            {
                await this.listener.BroadcastAsync(request, response).ConfigureAwait(false);
                // After the broadcast completes, this wait keeps IsScanning true for one more
                // timeout period, such as 1000 ms with the constructor's value.
                await Task.Delay(this.timeout).ConfigureAwait(false);
            }
            finally
            {
                this.IsScanning = false;
            }
        }

        private void OnReceipt(BroadcastResponse<KeyBlob>.Receipt receipt)
        {
            var data = receipt.Result.Data;

            Guid g = new Guid(data);
            // Servers are deduplicated by the GUID built from the response data, so repeated
            // answers from one server raise the event only once per scan. Answers arrive on several
            // receive threads, and a new scan or Dispose may change the set meanwhile.
            bool isNew;
            lock (this.gate)
                isNew = this.seenServers != null && this.seenServers.Add(g);
            if (isNew)
            {
                // The reply's Flags value becomes the server port, and its Length becomes the box
                // count.
                this.OnServerFound(new ServerInfo(((LabelPair)receipt.Host).Name, (int)receipt.Result.Flags, receipt.Result.Length));
            }
        }

        private void OnServerFound(ServerInfo s)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot lead to a null invocation.
            var _ServerFound = this.ServerFound;
            if (_ServerFound != null)
            {
                _ServerFound(this, s);
            }
        }

        private void OnPropertyChanged([CallerMemberName] String s = "")
        {
            // The old listener is released before a new one is bound to the updated scanPort with
            // the same timeout. The property name argument is not used.
            this.listener.Dispose();

            this.listener = new UdpListener(this.scanPort, this.timeout);
        }
        #endregion methods

        #region IDisposable Support
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            // A null listener marks the scanner as already disposed, so a second Dispose call does
            // nothing.
            if (this.listener == null)
                return;

            this.ServerFound = null;
            lock (this.gate)
                this.seenServers = null;
            this.listener.Dispose();
            this.listener = null;
        }
        #endregion
    }
}
