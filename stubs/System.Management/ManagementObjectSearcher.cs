// Stand-in for WMI's ManagementObjectSearcher (System.Management), which Mono does not implement.
// It answers the two queries of MacAddressExtractor from this machine: Win32_NetworkAdapter from
// /sys/class/net and Win32_Processor from /proc/cpuinfo (on x86 the CPUID signature and flags, on
// Arm the MIDR_EL1 fields).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var result = new ManagementObjectCollection();
            if (_query.IndexOf("Win32_NetworkAdapter", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                result.AddRange(NetworkAdapters().Where(a => a["MACAddress"] != null && a["PNPDeviceID"] != null));
            }
            else if (_query.IndexOf("Win32_Processor", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                result.AddRange(Processors());
            }
            return result;
        }

        /// <summary>
        /// Physical adapters only: one whose device sits on a PCI or USB bus gets a PCI\ or USB\ id,
        /// virtual ones (loopback, bridges, tunnels) have no device and get none.
        /// </summary>
        private static IEnumerable<ManagementObject> NetworkAdapters()
        {
            const string net = "/sys/class/net";
            if (!Directory.Exists(net)) yield break;
            foreach (var adapter in Directory.GetDirectories(net).OrderBy(d => d))
            {
                var address = Path.Combine(adapter, "address");
                var device = RealPath(Path.Combine(adapter, "device"));
                string pnpDeviceId = null;
                if (device != null && device.Contains("/usb"))
                {
                    pnpDeviceId = @"USB\" + Path.GetFileName(device).ToUpperInvariant();
                }
                else if (device != null && device.Contains("/pci"))
                {
                    pnpDeviceId = @"PCI\" + Path.GetFileName(device).ToUpperInvariant();
                }
                var mac = File.Exists(address) ? File.ReadAllText(address).Trim().ToUpperInvariant() : null;
                yield return new ManagementObject { ["MACAddress"] = string.IsNullOrEmpty(mac) ? null : mac, ["PNPDeviceID"] = pnpDeviceId };
            }
        }

        /// <summary>
        /// The processor id as WMI gives it on x86: the CPUID feature flags (EDX) and signature
        /// (EAX) of leaf 1 in hex, here rebuilt from the family, model, stepping and flags lines.
        /// On Arm, where those lines are missing, the id is the MIDR_EL1 register in hex, rebuilt
        /// from the CPU implementer, variant, architecture, part and revision lines.
        /// </summary>
        private static IEnumerable<ManagementObject> Processors()
        {
            string[] edxFlags = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
                                  "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe" };
            if (!File.Exists("/proc/cpuinfo")) yield break;
            var blocks = File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var block in blocks)
            {
                var fields = block.Split('\n').Select(l => l.Split(new[] { ':' }, 2)).Where(p => p.Length == 2)
                    .GroupBy(p => p[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim());
                string processorId = null;
                if (fields.TryGetValue("cpu family", out var family) && fields.TryGetValue("model", out var model) && fields.TryGetValue("stepping", out var stepping))
                {
                    int f = int.Parse(family), m = int.Parse(model), s = int.Parse(stepping);
                    uint eax = (uint)(s | (m & 0xF) << 4 | Math.Min(f, 0xF) << 8 | (m >> 4) << 16 | Math.Max(f - 0xF, 0) << 20);
                    var flags = fields.TryGetValue("flags", out var list) ? list.Split(' ') : new string[0];
                    uint edx = 0;
                    for (int bit = 0; bit < edxFlags.Length; bit++)
                    {
                        if (edxFlags[bit] != "" && flags.Contains(edxFlags[bit])) edx |= 1u << bit;
                    }
                    processorId = edx.ToString("X8") + eax.ToString("X8");
                }
                else if (fields.TryGetValue("CPU implementer", out var implementer) && fields.TryGetValue("CPU variant", out var variant)
                    && fields.TryGetValue("CPU architecture", out var architecture) && fields.TryGetValue("CPU part", out var part)
                    && fields.TryGetValue("CPU revision", out var revision))
                {
                    uint midr = Number(implementer) << 24 | Number(variant) << 20 | Number(architecture) << 16 | Number(part) << 4 | Number(revision);
                    processorId = midr.ToString("X8");
                }
                yield return new ManagementObject { ["processorID"] = processorId };
            }
        }

        /// <summary>A cpuinfo value as the number it shows: 0x means hex, else decimal.</summary>
        private static uint Number(string value)
        {
            return value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToUInt32(value.Substring(2), 16) : uint.Parse(value);
        }

        [DllImport("libc", EntryPoint = "realpath")]
        private static extern IntPtr NativeRealPath(string path, IntPtr resolved);

        [DllImport("libc", EntryPoint = "free")]
        private static extern void Free(IntPtr pointer);

        private static string RealPath(string path)
        {
            var resolved = NativeRealPath(path, IntPtr.Zero);
            if (resolved == IntPtr.Zero) return null;
            var result = Marshal.PtrToStringAnsi(resolved);
            Free(resolved);
            return result;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObject : Dictionary<string, object>
    {
    }
}
