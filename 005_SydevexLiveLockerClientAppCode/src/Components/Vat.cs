using System.Runtime.InteropServices;

namespace Sydevex.LiveLockerClient.AppCode.Components
{    
    /// <summary>
    /// Contains the VAT
    /// </summary>
    [ComVisible(false)]
    public class Vat
    {
        /// <summary>
        /// The VAT id
        /// </summary>
        internal string Id { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Vat"/> class.
        /// </summary>
        /// <param name="vatId">The VAT id.</param>
        public Vat(string vatId)
        {
            // The VAT id is kept verbatim with no format check; null or empty is accepted and only
            // this assembly can read it.
            Id = vatId;
        }
    }
}
