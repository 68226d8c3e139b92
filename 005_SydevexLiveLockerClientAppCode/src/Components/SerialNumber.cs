using System.Runtime.InteropServices;

namespace Sydevex.LiveLockerClient.AppCode.Components
{
    /// <summary>
    /// Contains the serial number issued from the Sydevex License Issuer
    /// </summary>
    [ComVisible(false)]
    public class SerialNumber
    {
        /// <summary>
        /// The serial number
        /// </summary>
        internal string Number { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialNumber"/> class.
        /// </summary>
        /// <param name="sn">The serial number.</param>
        public SerialNumber(string sn)
        {
            // The value is stored exactly as given, with no check or trimming; null or empty is
            // accepted. Only code in this assembly can read it back.
            Number = sn;
        }
    }
}
