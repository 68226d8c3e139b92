/*
 * Decides whether the application may run without reaching the license server, from an expiration
 * date and a last-use date loaded and saved through a TimeFile keyed by the entry assembly's GUID.
 * The constructor loads both dates. CanApplicationBeUsedOffline opens a PERIOD-day window on its
 * first call and refuses use once the window has passed or the last-use date is not before now. A
 * refused check clears both dates. Any load or save failure leaves dates that make the next check
 * refuse.
 */
using System;
using System.Windows.Forms;
using CoreLockerClientOperations;

namespace CoreLiveLockerUIClient.AppCode.Crypto
{
    class Offline
    {
        /// <summary>
        /// Window length in days: a first check at day 0, 10:00 allows offline use until day 4,
        /// 10:00.
        /// </summary>
        internal const int PERIOD = 4;
        private readonly TimeFile _timeFile;
        /// <summary>
        /// Static, so the offline notice appears at most once per process, whichever instance shows
        /// it.
        /// </summary>
        private static bool _messageHasShownOnce = false;
        private DateTime? ExpirationDate { get; set; }
        private DateTime? AppLastUse { get; set; }

        internal Offline(Guid entryAssemblyGuid)
        {
            _timeFile = new TimeFile(entryAssemblyGuid);
            Deserialize();
        }

        internal void Serialize()
        {
            try
            {
                _timeFile.Serialize(ExpirationDate, AppLastUse);
            }
            catch
            {
                // A last use one day ahead and an expiration one day back make the next
                // CanApplicationBeUsedOffline call refuse.
                AppLastUse = DateTime.Now.AddDays(1);
                ExpirationDate = DateTime.Now.AddDays(-1);
            }
        }
        internal void Deserialize()
        {
            try
            {
                (ExpirationDate, AppLastUse) = _timeFile.Deserialize();
            }
            catch
            {
                // Same fallback as in Serialize, so an unreadable file also yields a refused
                // check.
                AppLastUse = DateTime.Now.AddDays(1);
                ExpirationDate = DateTime.Now.AddDays(-1);
            }
        }

        internal bool CanApplicationBeUsedOffline()
        {
            if (ExpirationDate is null)
            {
                ExpirationDate = DateTime.Now.AddDays(PERIOD);
                Serialize();
            }

            var currentDate = DateTime.Now;
            // A null AppLastUse makes this comparison false, which is why the null case is tested
            // on its own below.
            var LessThanCurrentDate = AppLastUse < currentDate;
            var GreaterThanExpirationDate = currentDate > ExpirationDate;
            var lastUseDateSpecified = AppLastUse is not null && LessThanCurrentDate;
            
            // A last-use date at or after now, for example after the clock moves back, falls
            // through to the else branch.
            if (!GreaterThanExpirationDate && AppLastUse is null)
            {
                return true;
            }
            else if (!GreaterThanExpirationDate && lastUseDateSpecified)
            {
                return true;
            }
            else
            {
                // Clearing the dates lets the next check open a fresh window.
                ResetDates();
                return false;
            }
        }

        internal void ResetDates()
        {
            ExpirationDate = null;
            AppLastUse = null;
            Serialize();
        }

        internal void SetLastUseDate()
        {
            AppLastUse = DateTime.Now;
            Serialize();
        }

        internal void ShowOffLineMessage()
        {
            if (ExpirationDate.HasValue)
            {
                if (!_messageHasShownOnce)
                {
                    MessageBox.Show("H εφαρμογή δεν μπορεί να συνδεθεί στο δίκτυο και θα τεθεί σε offline λειτουργία έως " + ExpirationDate.Value.ToShortDateString(),
                        "LiveLocker", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    _messageHasShownOnce = true;
                }
            }
        }
    }
}
