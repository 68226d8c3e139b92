namespace Sydevex.LiveLockerClient.AppCode.Components
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Used for reference to a Simple Mail Transfer Protocol (email) server.
    /// </summary>
    [ComVisible(false)]
    public class SmptpConfiguration
    {
        internal string Server { get; }

        internal string User { get; }

        /// <summary>
        /// The password is kept as a plain string for the lifetime of this object.
        /// </summary>
        internal string Pwd { get; }

        /// <summary>
        /// The port is stored as given, with no range check; the string values may be null.
        /// </summary>
        internal int Port { get; }

        internal string SenderName { get; }

        internal string SenderAddress { get; }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="smtpServer">An address of the SMTP server</param>
        /// <param name="smtpUser">The SMTP service authorized user</param>
        /// <param name="smtpPwd">The SMTP service authorized user password</param>
        /// <param name="smtpPort">The SMTP port number</param>
        /// <param name="smtpSenderName">The client name associated with an email</param>
        /// <param name="smtpSenderAddress">The client email address</param>
        public SmptpConfiguration(
                string smtpServer,
                string smtpUser,
                string smtpPwd,
                int smtpPort,
                string smtpSenderName,
                string smtpSenderAddress)
        {
            Server = smtpServer;
            User = smtpUser;
            Pwd = smtpPwd;
            Port = smtpPort;
            SenderName = smtpSenderName;
            SenderAddress = smtpSenderAddress;
        }
    }
}
