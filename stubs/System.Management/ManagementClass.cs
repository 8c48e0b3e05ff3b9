// Stand-in for the part of System.Management (WMI) that the module calls: Mono's throws
// NotImplementedException at GetInstances. Win32_NetworkAdapterConfiguration is answered
// from this machine's network interfaces (loopback left out, as WMI lists adapters only).
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    /// <summary>
    /// A WMI class.
    /// </summary>
    public class ManagementClass : IDisposable
    {
        private string _Path;

        /// <summary>
        /// The class at the path.
        /// </summary>
        public ManagementClass(string path)
        {
            _Path = path;
        }

        /// <summary>
        /// The instances of the class: the network adapters for Win32_NetworkAdapterConfiguration.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> objects = new List<ManagementObject>();
            if ("Win32_NetworkAdapterConfiguration" == _Path)
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }
                    bool ipEnabled = false;
                    foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
                    {
                        ipEnabled = ipEnabled || address.Address.AddressFamily == AddressFamily.InterNetwork;
                    }
                    byte[] mac = adapter.GetPhysicalAddress().GetAddressBytes();
                    string[] parts = new string[mac.Length];
                    for (int i = 0; i < mac.Length; i++)
                    {
                        parts[i] = mac[i].ToString("X2");
                    }
                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    properties["IPEnabled"] = ipEnabled && mac.Length > 0;
                    properties["MacAddress"] = string.Join(":", parts);
                    objects.Add(new ManagementObject(properties));
                }
            }
            // Any class path other than Win32_NetworkAdapterConfiguration gives an empty
            // collection in this stub, unlike System.Management, which asks WMI for that class.
            return new ManagementObjectCollection(objects);
        }

        /// <summary>
        /// Releases the class (nothing is held here).
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The instances of a WMI class.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private List<ManagementObject> _Objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _Objects = objects;
        }

        /// <summary>
        /// Enumerates the instances.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _Objects.GetEnumerator();
        }

        /// <summary>
        /// Releases the instances (nothing is held here).
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A WMI instance.
    /// </summary>
    public class ManagementObject
    {
        private Dictionary<string, object> _Properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            _Properties = properties;
        }

        /// <summary>
        /// A property of the instance.
        /// </summary>
        public object this[string propertyName]
        {
            // A property name that is not set throws KeyNotFoundException in this stub, unlike
            // System.Management, which throws ManagementException.
            get { return _Properties[propertyName]; }
        }
    }
}
