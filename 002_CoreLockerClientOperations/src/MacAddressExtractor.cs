/*
 * Reads hardware identifiers through WMI: the MAC addresses of physical network adapters and the
 * processor ID. As a side effect, GetMacAddress refreshes the public address list, placing PCI
 * adapters before USB ones, and returns the first entry. GetCpuId returns the lowest-sorting
 * processor ID and throws when none is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace CoreLockerClientOperations
{
    public class MacAddressExtractor
    {
        /// <summary>
        /// Filled by GetMacAddress; it stays empty until that method is called and is replaced on
        /// each call.
        /// </summary>
        public List<string> LocalMachineMacAddresses { get; set; } = new();


        public string GetMacAddress()
        {
            ManagementObjectSearcher s = new ManagementObjectSearcher("Select MACAddress,PNPDeviceID FROM Win32_NetworkAdapter WHERE MACAddress IS NOT NULL AND  PNPDeviceID IS NOT NULL AND  PhysicalAdapter = true");
            var pciListMac = new List<string>();
            var usbListMac = new List<string>();

            foreach (var item in s.Get())
            {
                string deviceId = item["PNPDeviceID"]?.ToString()?.ToUpper().Trim();
                // Colons are removed, so 00:1A:2B:3C:4D:5E becomes 001A2B3C4D5E.
                string mac = item["MACAddress"]?.ToString()?.Replace(":", "")?.Trim();

                if (deviceId != null && mac != null)
                {
                    // The PCI test matches anywhere in the device ID, while the USB test matches
                    // only at the start. An adapter matching neither test is dropped.
                    if (deviceId.Contains(@"PCI\"))
                    {
                        pciListMac.Add(mac);
                    }

                    if (deviceId.StartsWith(@"USB\"))
                    {
                        usbListMac.Add(mac);
                    }
                }
            }

            LocalMachineMacAddresses.Clear();
            LocalMachineMacAddresses.AddRange(pciListMac);
            LocalMachineMacAddresses.AddRange(usbListMac);

            // Returns null when no adapter qualifies.
            return LocalMachineMacAddresses.FirstOrDefault();
        }



        public string GetCpuId()
        {
            ManagementObjectSearcher s = new ManagementObjectSearcher("Select processorID FROM Win32_Processor");

            var items = new List<string>();
            foreach (var item in s.Get())
            {
                if (item != null)
                {
                    string id = item["processorID"]?.ToString();
                    if (id != null)
                        items.Add(id);
                }
            }
            // Sorting makes the chosen ID independent of the order in which WMI enumerates
            // processors.
            items.Sort();
            var cpu = items.FirstOrDefault()?.Trim() ?? String.Empty;
            if (String.IsNullOrEmpty(cpu))
            {
                // This also covers the case where WMI returns processors whose IDs are all null or
                // blank.
                throw new Exception("Validation Credentials Error");
            }

            return cpu;
        }
    }
}
