using System.Runtime.InteropServices;

namespace Sydevex.LiveLockerClient.AppCode.Components
{
    /// <summary>
    /// Contains the Trialcertificate Configuration (from a license server)
    /// </summary>
    [ComVisible(false)]
    public class TrialConfiguration
    {
        /// <summary>
        /// Gets the SMTP configuration.
        /// </summary>
        /// <value>The SMTP.</value>
        internal SmptpConfiguration Smtp { get; private set; }

        /// <summary>
        /// Gets the trial period in days.
        /// </summary>
        /// <value>The trial period.</value>
        internal int TrialPeriod { get; private set; }

        /// <summary>
        /// Gets the deactivation days threshold.
        /// </summary>
        /// <value>The deactivation days threshold.</value>
        internal int DeactivationDaysThreshold { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrialConfiguration"/> class.
        /// </summary>
        /// <param name="smtp">The SMTP.</param>
        /// <param name="trialPeriod">The trial period.</param>
        /// <param name="deactivationDays">The deactivation days.</param>
        public TrialConfiguration(SmptpConfiguration smtp, int trialPeriod, int deactivationDays)
        {
            // All three values are stored unchecked, so zero or negative day counts pass through
            // as given. The setters are private, so the object cannot change after construction.
            TrialPeriod = trialPeriod;
            DeactivationDaysThreshold = deactivationDays;
            // Smtp may be null; the issuer-based subclass always passes null here, so readers must
            // check it before use.
            Smtp = smtp;
        }
    }
}
