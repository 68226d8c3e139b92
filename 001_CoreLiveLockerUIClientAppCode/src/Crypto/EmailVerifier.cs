using System.Text.RegularExpressions;

namespace CoreLiveLockerUIClient.AppCode.Crypto
{
    static class EmailVerifier
    {
        /// <summary>
        /// Returns true if email is in valid e-mail format.
        /// </summary>
        /// <param name="email">
        /// E-mail address to validate
        /// </param>
        /// <returns>
        /// <c>true</c> if e-mail is valid; otherwise, <c>false</c>.
        /// </returns>
        internal static bool IsValidEmail(string email)
        {
            // Null, empty and whitespace-only addresses are invalid.
            if (string.IsNullOrWhiteSpace(email))
                return false;

            // Use IdnMapping class to convert Unicode domain names.
            try
            {
                // The domain after the first @ is converted to ASCII (Punycode) by IdnMapping. A
                // domain it cannot convert throws and gives false.
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper, RegexOptions.None);
            }
            catch
            {
                return false;
            }

            // Return true if email is in valid e-mail format.
            try
            {
                // Requires one @ with no whitespace, and at least one dot in the domain, with text
                // on each side of that dot.
                return Regex.IsMatch(email,
                      @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                      RegexOptions.IgnoreCase);
            }
            catch
            {
                return false;
            }

            string DomainMapper(Match match)
            {
                var idn = new System.Globalization.IdnMapping();

                string domainName = idn.GetAscii(match.Groups[2].Value);

                return match.Groups[1].Value + domainName;
            }
        }
    }
}
