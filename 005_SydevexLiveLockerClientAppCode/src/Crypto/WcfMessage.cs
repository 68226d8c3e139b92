namespace Sydevex.LiveLockerClient.AppCode.Crypto
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Helper class for retrieving WCF credentials. 
    /// </summary>
    internal static class WcfMessage
    {
        /// <summary>
        /// Retrieves the WCF service password.
        /// </summary>
        /// <returns>The password.</returns>
        internal static string GetPwd()
        {
            SecureString pwd = new SecureString();
            // The characters are copied into a SecureString only to be converted back. The caller
            // receives an ordinary managed string.
            foreach (char ch in "WCF_PASSWORD_PLACEHOLDER")
            {
                pwd.AppendChar(ch);
            }
            return SecureStringToString(pwd);
        }

        /// <summary>
        /// Retrieves the WCF service user id.
        /// </summary>
        /// <returns>The user id.</returns>
        internal static string GetUid()
        {
            SecureString uid = new SecureString();
            foreach (char ch in "WCF_USER_PLACEHOLDER")
            {
                uid.AppendChar(ch);
            }
            return SecureStringToString(uid);
        }

        private static string SecureStringToString(SecureString value)
        {
            IntPtr valuePtr = IntPtr.Zero;

            try
            {
                // If this allocation throws, the pointer stays zero when the finally block runs.
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                // The unmanaged copy is zeroed and freed even when PtrToStringUni throws.
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }
    }
}
