/*
 * Stores two optional dates, the first being an expiration, in one file under the current user's
 * application-data folder, encrypted with the Windows data protection API. Serialize turns both
 * dates into invariant text, joins them with the delimiter, encrypts the result and writes the
 * bytes. Deserialize reads the file, decrypts it, splits the text and parses both parts back. Both
 * paths find the file through GetTimeFile, and both must use the same entropy, scope and format
 * for a round trip to work.
 */
namespace Sydevex.LiveLockerClient.AppCode.Crypto
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// This class is used to serialize and deserialize dates that 
    /// define a state when a software will stop functioning or when it
    /// will require to upgrade, protected by a signed encryption.  
    /// </summary>
    [ComVisible(false)]
    public static class TimeFile
    {
        /// <summary>
        /// Additional entropy that is used by the encryption algorithm.  
        /// In the absence of this additional entropy, it is impossible to 
        /// decrypt the assets.
        /// </summary>
        private static byte[] Entropy
        {
            get
            {
                return Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER");
            }
        }

        /// <summary>
        /// Expected datetime format.
        /// </summary>
        private static readonly string _format = "yyyy-MM-ddTHH:mm:ss";

        /// <summary>
        /// Deliniating character in the file.
        /// </summary>
        private static readonly char _delim = '$';

        /// <summary>
        /// Encryption data scope.
        /// </summary>
        private static readonly DataProtectionScope _scope = DataProtectionScope.LocalMachine;

        internal static void Serialize(DateTime? expiration, DateTime? appLastUse)
        {
            string timeFile = GetTimeFile();

            if (File.Exists(timeFile))
            {
                File.Delete(timeFile);
            }

            // A null date becomes an empty string, so the joined text always holds exactly one
            // delimiter: a set expiration and a null second date give "yyyy-MM-ddTHH:mm:ss" text
            // followed by "$" and nothing after it.
            string a = ToTextFormat(expiration);
            string b = ToTextFormat(appLastUse);           
            
            byte[] encodedData = ProtectedData.Protect(
                    Encoding.UTF8.GetBytes(string.Concat(a, _delim, b)),
                    Entropy,
                    _scope);
            File.WriteAllBytes(timeFile, encodedData);
        }

        internal static Tuple<DateTime?, DateTime?> Deserialize()
        {
            DateTime? dExpirationDate = default(DateTime?);
            DateTime? dApplicationFirstUseDate = default(DateTime?);
            
            string timeFile = GetTimeFile();
            
            // With no file written yet, both dates come back null.
            if (!File.Exists(timeFile))
            {
                return new Tuple<DateTime?, DateTime?>(dExpirationDate, dApplicationFirstUseDate);
            }

            // Decryption needs the same entropy and scope used when writing, and a file that fails
            // to decrypt raises an exception that this method does not catch.
            byte[] encodedData = ProtectedData.Unprotect(
                File.ReadAllBytes(timeFile),
                Entropy,
                _scope);

            string[] anix = Encoding.UTF8.GetString(encodedData).Split(_delim);

            // Text that does not split into exactly two parts yields two nulls rather than partial
            // data.
            if (anix.Length != 2)
            { 
                return new Tuple<DateTime?, DateTime?>(dExpirationDate, dApplicationFirstUseDate);
            }
                        
            // An empty part fails the exact parse and so returns null, restoring the nulls
            // Serialize wrote.
            dExpirationDate = ToDateFormat(anix[0]);
            dApplicationFirstUseDate = ToDateFormat(anix[1]);

            return new Tuple<DateTime?, DateTime?>(dExpirationDate, dApplicationFirstUseDate);
        }

        private static string GetTimeFile()
        {
            string assemblyPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Locker._entryAssemblyGuid);
            // Creating the folder here lets Serialize write the file without a separate setup
            // step.
            if (!Directory.Exists(assemblyPath))
            {
                Directory.CreateDirectory(assemblyPath);
            }
            
            return Path.Combine(assemblyPath, "record.dll");
        }

        private static string ToTextFormat(this DateTime? date)
        {
            if (!date.HasValue) { return string.Empty; }
            // The format keeps only whole seconds, so milliseconds are dropped, and the value
            // parsed back has an unspecified kind.
            return date.Value.ToString(_format, CultureInfo.InvariantCulture);
        }

        private static DateTime? ToDateFormat(this string value)
        {
            DateTime dValue;
            if (DateTime.TryParseExact(
                value,
                _format,
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out dValue))
            {
                return dValue;
            }

            return default(DateTime?);
        }
    }
}
