/*
 * Exception for client failures, built from either a text message or an error code, with an inner
 * exception.
 */
using System;

namespace CoreLiveLockerUIClient.AppCode.Exceptions
{
    public class LiveLockerClientException : Exception
    {
        public LiveLockerClientException(string message, Exception inner) : base(message, inner)
        {
        }
        /// <summary>
        /// The message holds only the code's integer value, so a code equal to 5 gives "Error Code
        /// 5".
        /// </summary>
        public LiveLockerClientException(ErrorCode code, Exception inner) : 
            base($"Error Code {(int)code}", inner)
        {
        }
    }
}
