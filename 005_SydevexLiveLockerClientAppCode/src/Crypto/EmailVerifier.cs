namespace Sydevex.LiveLockerClient.AppCode.Crypto
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// For validating users input related email addresses.
    /// </summary>
    internal static class EmailVerifier
    {
        /// <summary>
        /// Evaluates if a string of characters is of in the format of an email address.
        /// </summary>
        /// <param name="email">A string</param>
        /// <returns>True if string represents an email address. Otherwise, false.</returns>
        internal static bool IsValidEmail(string email)
        {
            // Null, empty and whitespace input is rejected before any regular expression runs.
            if (String.IsNullOrWhiteSpace(email))
                return false;

            try
            { 
                // Everything after the first '@' is treated as the domain and converted to ASCII.
                // IdnMapping throws on an invalid domain label, and the catch below turns that
                // into false.
                email = Regex.Replace(
                    email,
                    @"(@)(.+)$",
                    DomainMapper,
                    RegexOptions.None);

                // Evaluate if string groups anticipated email format.
                return Regex.IsMatch(
                    email,
                    @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                    RegexOptions.IgnoreCase);
            }
            catch
            {
                // Matching expressions can throw exceptions on timeout or other internal issues.
                return false;
            }
        }


        /// <summary>
        /// Converts Unicode input to ASCII through punycode encoding.
        /// </summary>
        /// <param name="match">Regular expression evaluation</param>
        /// <returns>An ASCII encoded string.</returns>
        private static string DomainMapper(Match match)
        {
            // Use System.Globalization implementation for punycode encoding.
            IdnMapping idn = new IdnMapping();

            // Group 1 is the '@' itself, so the rebuilt text keeps the separator before the
            // converted domain.
            string domainName = idn.GetAscii(match.Groups[2].Value);
            return match.Groups[1].Value + domainName;
        }
    }
}
