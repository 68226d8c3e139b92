namespace Sydevex.LiveLockerClient.AppCode.Components
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// This class is used as an abstraction of the application attributes
    /// that are integrated in the application management system.
    /// </summary>
    [ComVisible(false)]
    public class ApplicationInfo
    {
        /// <summary>
        /// Id and Version are set only in the constructor and never checked for range.
        /// </summary>
        internal int Id { get; }

        internal int Version { get; }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="appId">The registered application ID</param>
        /// <param name="appVer">The registered application version</param>
        public ApplicationInfo(int appId, int appVer)
        {
            Id = appId;
            Version = appVer;
        }
    }
}
