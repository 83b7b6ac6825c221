/*
 * Sends one request datagram to a configured address and to the IPv4 broadcast address of each
 * Ethernet or Wi-Fi interface, then hands replies to a Packet the caller supplies. The constructor
 * binds an ephemeral port and starts a receive loop that re-arms itself after each datagram.
 * BroadcastAsync stores the caller's packet in shared state before sending, so the receive
 * callback passes later replies to it. Dispose cancels the token and closes the client, which ends
 * both the loop and any pending send.
 */
namespace App.CryptoboxService {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;

    class UdpListener : IDisposable
    {
        private Packet state;
        private int sport;
        private int rport;
        private UdpClient client;
        private CancellationTokenSource cts;
        internal UdpListener(int sendPort, int receivePort)
        {
            sport = sendPort;
            client = new UdpClient();
            client.EnableBroadcast = true;
            // Port 0 lets the system choose a local port; replies addressed to that port reach the
            // receive loop.
            client.Client.Bind(new IPEndPoint(IPAddress.Any, 0));
            cts = new CancellationTokenSource();
            rport = receivePort;
            client.BeginReceive(receive, null);
        }
        public void Dispose()
        {
            if (cts != null)
            {
                // The cancellation check makes a second Dispose call do nothing.
                if (false == cts.IsCancellationRequested)
                {
                    cts.Cancel();
                    client.Dispose();
                    client = null;
                    cts.Dispose();
                }
            }
        }
        internal async Task<T> BroadcastAsync<T>(WritableItem item, T result) where T : Packet
        {
            try
            {
                // Replies arriving from now on go to this packet, replacing any packet from an
                // earlier call.
                state = result;
                //提交发送数据
                var sendTask = send(StringLookup.GetString(19982), item.ToBytes());
                //尝试发送广播数据
                var sendTasks = new List<Task>();
                Func<NetworkInterface, bool> interfaceFilter = isEthernetOrWireless<T>;
                var interfaces = NetworkInterface.GetAllNetworkInterfaces().Where(interfaceFilter);
                foreach (var nic in interfaces)
                {
                    foreach (var uni in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (uni.Address.AddressFamily != AddressFamily.InterNetwork)
                            continue;
                        //根据 ip 地址以及 子网掩码得到广播地址
                        var addressBytes = uni.Address.GetAddressBytes();
                        var maskBytes = uni.IPv4Mask.GetAddressBytes();
                        var broadcastBytes = new byte[addressBytes.Length];
                        for (var i = 0; i < broadcastBytes.Length; i++)
                        {
                            broadcastBytes[i] = (byte)(addressBytes[i] | (~maskBytes[i]));
                        }
                        //将得到的广播地址发送数据
                        var broadcastAddress = new IPAddress(broadcastBytes).ToString();
                        var task = send(broadcastAddress, item.ToBytes());
                        sendTasks.Add(task);
                    }
                }
                //提交发送数据-----------end
                await sendTask.ConfigureAwait(false);
            }
            catch (OperationCanceledException exc)
            {
                // Cancellation returns the packet with whatever replies it has gathered so far.
                return result;
            }
            catch (Exception ec)
            {
                // A failure caused by Dispose closing the client yields null instead of an
                // exception; any other failure is rethrown.
                if (cts.IsCancellationRequested)
                {
                    return default(T);
                }
                throw;
            }
            return result;
        }
        private async Task send(string address, byte[] data)
        {
            // The address must be a literal IP address, since IPAddress.Parse throws on any other
            // text.
            await client.SendAsync(data, data.Length, new IPEndPoint(IPAddress.Parse(address), sport)).ConfigureAwait(false);
        }
        //只接受以太网和无线网卡
        private static bool isEthernetOrWireless<T>(NetworkInterface nic) where T : Packet
        {
            // Only Ethernet and IEEE 802.11 wireless interfaces are broadcast on; loopback, tunnel
            // and other kinds are skipped.
            if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet || nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
            {
                return true;
            }
            return false;
        }
        private void receive(IAsyncResult result)
        {
            // EndReceive fills this with the sender; if the read fails it stays 0.0.0.0.
            IPEndPoint point = new IPEndPoint(IPAddress.Any, 0);
            if (cts.IsCancellationRequested)
            {
                return;
            }
            byte[] data = null;
            try
            {
                data = client.EndReceive(result, ref point);
            }
            catch
            {
                // A socket error (such as a reset from a port that is not listening), or Dispose
                // releasing the client meanwhile, loses this datagram only.
            }
            // The sender's address becomes both Name and Title of the label.
            LabelPair label = new LabelPair(point.Address.ToString());
            try
            {
                // The next receive is started before this datagram is handed on, so new datagrams
                // keep being read; a failure here, such as a closed client, ends the loop without
                // error.
                client.BeginReceive(receive, null);
            }
            catch
            {
            }
            // Checked again because Dispose may run while the datagram was being read; a failed
            // read has no datagram to hand on.
            if (cts.IsCancellationRequested || data == null)
            {
                return;
            }
            // Runs on the socket callback thread, not the thread that called BroadcastAsync.
            state.Receive(data, label);
        }
    }
    /// <summary>
    /// Windows.Foundation.Metadata.DefaultOverloadAttribute, which the .NET Framework reference
    /// assemblies do not hold: among overloads of one arity, it marks the one Windows Runtime callers get.
    /// </summary>
    class DefaultOverloadAttribute : Attribute { }
    /// <summary>
    /// Holds one string, given to both fields.
    /// </summary>
    class LabelPair
    {
        internal readonly string Name;
        internal readonly string Title;
        public LabelPair(string s)
        {
            Title = Name = s;
        }
    }
}
