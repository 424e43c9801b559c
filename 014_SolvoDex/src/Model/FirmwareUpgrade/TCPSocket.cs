/*
 * Wraps a TcpClient as an ISocket that connects to a fixed host and port and writes buffers with a
 * timeout scaled to their size. Open must succeed before Send is called. A networkAvailable flag
 * is set true by a successful Open. It is then refreshed on every NetworkChange address event by
 * scanning the network interfaces. Send refuses to write while the flag is false.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Diagnostics;

namespace SolvoDex.Model.FirmwareUpgrade
{
    public class TCPSocket : ISocket
    {
        TcpClient socket;
        string hostname;
        int port;
        NetworkStream stream;
        bool opened;
        bool networkAvailable;



        #region Public Methods

        /******************************
        ** Public Constructors
        **/
        public TCPSocket(string hostname, int port)
        {
            this.opened = false;
            this.networkAvailable = false;
            this.socket = null;
            this.hostname = hostname;
            this.port = port;
            this.stream = null;

            // Subscribing here means every later address change re-evaluates networkAvailable,
            // including changes before Open runs.
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
        }

        /*********************************
        ** Public Functions
        **/
        public bool Open()
        {
            // Reset first so a failed reconnect reports false; each call creates a new TcpClient,
            // and any exception from connecting or getting the stream is swallowed and yields
            // false.
            this.opened = false;

            try
            {
                socket = new TcpClient();
                socket.Connect(this.hostname, this.port);
                stream = socket.GetStream();
                this.opened = true;
                // A successful connect shows the host is reachable, so availability is treated as
                // true until an address change re-checks it.
                this.networkAvailable = true;
            }
            catch (Exception)
            {
                // Just catch all exceptions and return false. 
                this.opened = false;
            }
            return this.opened;
        }

        public int Send(Byte[] buffer, int offset, int size)
        {
            if (this.opened)
            {
                if (!networkAvailable)
                {
                    throw new Exception("Connection not available");
                }

                // The timeout in milliseconds grows with size: size*8/1024 is kilobits, times
                // 10000; for example size 128 gives 10000 ms. Size 0 gives 0, which the next check
                // replaces with 1000.
                stream.WriteTimeout = (int)(10000.0 * size * 8.0 / 1024.0);
                if (stream.WriteTimeout <= 0)
                {
                    stream.WriteTimeout = 1000;
                }

                // Elapsed wall-clock time is also checked, so a write that completes but takes
                // longer than the timeout still throws.
                DateTime start = DateTime.Now;
                stream.Write(buffer, offset, size);
                DateTime stop = DateTime.Now;
                
                if (stop.Subtract(start) > TimeSpan.FromMilliseconds(stream.WriteTimeout))
                {
                    throw new Exception("Connection timed out");
                }

                // On success the full size is reported as written, whatever the offset.
                return size;
            }
            else
            {
                // Calling Send before a successful Open, or after Open returned false, ends here.
                throw new Exception("The socket is not opened");
            }
        }

        public void Close()
        {
            // Closing the TcpClient also releases the stream obtained from it in Open.
            this.socket.Close();
        }
        #endregion

        #region Private Methods
        void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            networkAvailable = IsNetworkAvailable();
        }

        /// <summary>
        /// Returns true at the first interface that is neither loopback nor tunnel, is up, and has
        /// both received and sent IPv4 bytes. An interface whose statistics call throws is traced
        /// and skipped.
        /// </summary>
        private bool IsNetworkAvailable()
        {
            bool networkIsAvailable = false;

            NetworkInterface[] networkInterfaceList = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface networkInterface in networkInterfaceList)
            {
                if ((networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback) &&
                    (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel) &&
                    (networkInterface.OperationalStatus == OperationalStatus.Up))
                {
                    try
                    {
                        IPv4InterfaceStatistics stats = networkInterface.GetIPv4Statistics();
                        if ((stats.BytesReceived > 0) && (stats.BytesSent > 0))
                        {
                            networkIsAvailable = true;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("Checking Network Availability: Exception calling GetIPv4Statistics " + e.Message);
                    }
                }
            }

            return networkIsAvailable;
        }
        #endregion
    }
}
