/*
 * Wraps a failure to identify the machine, keeping the original exception as inner cause.
 */
using System;

namespace CoreLiveLockerUIClient.AppCode.Exceptions
{
    public class MacAddressException : Exception
    {
        public MacAddressException(Exception inner) : base("Πρόβλημα με την ταυτοποίηση του μηχανήματος.", inner)
        {
        }
    }
}
