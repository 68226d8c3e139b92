/*
 * Defines two error carriers: one pairs a message with the exception object, and the other holds
 * an exception's parts as strings.
 */
using System;

namespace CoreServiceDTO.ErrorDTO
{
    public class ServiceErrorsContainer
    {
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
    }

    public class ServiceCodeExceptionDTO
    {
        public string ExceptionType { get; set; }
        public string ExceptionMessage { get; set; }
        public string InnerExceptionMessage { get; set; }
        public string StackTrace { get; set; }

        /// <summary>
        /// Reports empty whenever ExceptionMessage is null or empty, whatever the other fields
        /// hold.
        /// </summary>
        public bool IsEmtpy => string.IsNullOrEmpty(ExceptionMessage);
    }
}
