using System.Runtime.InteropServices;

namespace Sydevex.LiveLockerClient.AppCode.Components
{
    /// <summary>
    /// Contains the Trialcertificate Configuration (Local License Servers)
    /// </summary>
    [ComVisible(false)]
    public class TrialConfigurationFromIssuer : TrialConfiguration
    {
        /// <summary>
        /// Gets the issuer id.
        /// </summary>
        /// <value>The issuer id.</value>
        internal int IssuerId { get; private set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TrialConfigurationFromIssuer"/> class.
        /// </summary>
        /// <param name="issuerId">The issuer id.</param>
        /// <param name="trialPeriod">The trial period.</param>
        /// <param name="deactivationDays">The deactivation days.</param>
        public TrialConfigurationFromIssuer(int issuerId, int trialPeriod, int deactivationDays)
            : base(null, trialPeriod, deactivationDays)
        {
            // This class never carries an SMTP configuration: the base constructor always receives
            // null for it. The issuer id, like the day counts, is stored without validation, and
            // zero or negative values are kept.
            IssuerId = issuerId;
        }
    }
}
