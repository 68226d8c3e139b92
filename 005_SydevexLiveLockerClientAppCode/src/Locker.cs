namespace Sydevex.LiveLockerClient.AppCode
{
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds the GuidAttribute value of the entry assembly, which names the folder of the time file.
    /// </summary>
    internal static class Locker
    {
        internal static readonly string _entryAssemblyGuid = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(GuidAttribute), true).OfType<GuidAttribute>().Single().Value;
    }
}
