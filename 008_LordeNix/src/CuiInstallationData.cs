/*
 * Carries the folder prefix, version and system-variable name used to build the per-user menu path
 * and look up the support path.
 */
namespace LordeNix
{
    internal class CuiInstallationData
    {
        public CuiInstallationData(string prefix, string version, string commandName)
        {
            Prefix = prefix;
            Version = version;
            CommandName = commandName;
        }

        internal string Prefix { get; set; }

        /// <summary>
        /// Filled with the first four characters of the variable's value, or empty when no
        /// GetSystemVariable method is found.
        /// </summary>
        internal string Version { get; set; }

        internal string CommandName { get; set; }
    }
}
