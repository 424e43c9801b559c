// Stand-in for the native driverless-printer discoverer (TALREVIA): it "finds" the network
// devices listed as <device> elements in engine.xml, by address, by host name or all of them,
// reporting progress through the callbacks it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using HPIP;

namespace TALREVIA
{
    public delegate bool DiscovererProgressCallback(uint curProgress, uint curRange);

    /// <summary>The callbacks a search reports to.</summary>
    public unsafe struct MyDiscovererCallbacks
    {
        int m_id;

        public static MyDiscovererCallbacks* Create(DiscovererProgressCallback progress)
        {
            return Engine.New<MyDiscovererCallbacks>(progress);
        }

        public static void Delete(MyDiscovererCallbacks* callbacks)
        {
            Engine.Delete(callbacks);
        }

        internal bool progress(uint curProgress, uint curRange)
        {
            DiscovererProgressCallback callback = (DiscovererProgressCallback)Engine.Get(m_id);
            return callback == null || callback(curProgress, curRange);
        }
    }

    /// <summary>A device a search found.</summary>
    public class DiscoveredDevice
    {
        public string name, address, hostName, serialNumber, fwVersion, printerID;
        public bool isUPDPCL6;
        public int connectionType;
        public uint index;
    }

    public unsafe struct IPrinterDiscoverer
    {
        int m_id;
        static List<DiscoveredDevice> s_found = new List<DiscoveredDevice>();

        public static IPrinterDiscoverer* GetInstance()
        {
            return Engine.New<IPrinterDiscoverer>(null);
        }

        public bool isAvailable()
        {
            return true;
        }

        public bool searchByIP(string address, MyDiscovererCallbacks* callbacks)
        {
            return Search(d => Engine.Text(d, "address") == address, callbacks);
        }

        public bool searchByHostName(string hostName, MyDiscovererCallbacks* callbacks)
        {
            return Search(d => string.Equals(Engine.Text(d, "host"), hostName, StringComparison.OrdinalIgnoreCase), callbacks);
        }

        public bool generalSearch(MyDiscovererCallbacks* callbacks)
        {
            return Search(d => true, callbacks);
        }

        public List<DiscoveredDevice> getList()
        {
            lock (Engine.Lock) { return new List<DiscoveredDevice>(s_found); }
        }

        /// <summary>Goes through every device, one progress step each; false when none matched.</summary>
        static bool Search(Func<XElement, bool> match, MyDiscovererCallbacks* callbacks)
        {
            List<XElement> devices;
            lock (Engine.Lock)
            {
                devices = Engine.Root.Elements("device").ToList();
                s_found.Clear();
            }
            uint index = 0;
            foreach (XElement d in devices)
            {
                if (match(d))
                {
                    lock (Engine.Lock)
                    {
                        s_found.Add(new DiscoveredDevice
                        {
                            name = Engine.Text(d, "name"), address = Engine.Text(d, "address"), hostName = Engine.Text(d, "host"),
                            serialNumber = Engine.Text(d, "sn"), fwVersion = Engine.Text(d, "fw"), printerID = Engine.Text(d, "id"),
                            isUPDPCL6 = Engine.Flag(d, "upd"), connectionType = (int)Engine.Number(d, "connection"), index = (uint)s_found.Count
                        });
                    }
                }
                index++;
                if (callbacks != null && !callbacks->progress(index, (uint)devices.Count))
                    break;
            }
            return s_found.Count > 0;
        }
    }
}
