/*
 * Carries an installation error code as an exception and exposes the code's numeric value for
 * display through ErrCode.
 */
using System;

namespace MelvaLia
{
    public class AcadLoaderException : Exception
    {
        InstallationErrorCode ErrorCode { get; }

        public int ErrCode => (int)ErrorCode;

        public AcadLoaderException(InstallationErrorCode code) : base("Error: " + code)
        {
            ErrorCode = code;
        }
    }
}
