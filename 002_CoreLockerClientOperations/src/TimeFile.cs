/*
 * Persists two optional timestamps, an expiration and a last-use time, in a hidden file encrypted
 * with Windows DPAPI at machine scope. Serialize writes the expiration text, a '$', then the
 * last-use text, using empty text for null. Deserialize reverses this and returns nulls when the
 * file is missing or malformed. The file sits under the roaming application-data folder, in a
 * subfolder named by the constructor's GUID, so each GUID has its own record.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CoreLockerClientOperations
{
    public class TimeFile
    {
        /// <summary>
        /// The format has second precision and no zone marker, so fractional seconds and
        /// DateTime.Kind are lost on a round trip.
        /// </summary>
        private static readonly string _format = "yyyy-MM-ddTHH:mm:ss";
        private static readonly char _delim = '$';
        /// <summary>
        /// The same entropy must be given to both Protect and Unprotect, or decryption fails.
        /// </summary>
        private static byte[] Entropy { get { return Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER"); } }
        private readonly Guid _entryAssemblyGuid;
        /// <summary>
        /// LocalMachine scope lets any account on the same machine decrypt the file, but not
        /// another machine.
        /// </summary>
        private readonly DataProtectionScope _scope = DataProtectionScope.LocalMachine;

        public TimeFile(Guid entryAssemblyGuid)
        {
            _entryAssemblyGuid = entryAssemblyGuid;
        }

        public void Serialize(DateTime? expiration, DateTime? appLastUse)
        {
            var timeFile = GetTimeFile();
            if (File.Exists(timeFile))
            {
                // The file is reset to Normal first because File.Delete fails on a read-only file.
                File.SetAttributes(timeFile, FileAttributes.Normal);
                File.Delete(timeFile);
            }

            var expirationText = ToTextFormat(expiration);
            var appLastUseText = ToTextFormat(appLastUse);

            // For example, a null expiration with a set last-use time produces '$' followed by the
            // formatted last-use time.
            var plainText = Encoding.UTF8.GetBytes($"{expirationText}{_delim}{appLastUseText}");
            var ciphered = ProtectedData.Protect(plainText, Entropy, _scope);
            File.WriteAllBytes(timeFile, ciphered);
            File.SetAttributes(timeFile, FileAttributes.Hidden);
        }

        public Tuple<DateTime?, DateTime?> Deserialize()
        {
            DateTime? expiration = null;
            DateTime? appLastUse = null;

            string timeFile = GetTimeFile();
            if (!File.Exists(timeFile))
            {
                return new Tuple<DateTime?, DateTime?>(expiration, appLastUse);
            }

            var ciphered = File.ReadAllBytes(timeFile);
            // Unprotect throws CryptographicException if the bytes were altered or written on
            // another machine; this is not caught here.
            var plainBytes = ProtectedData.Unprotect(ciphered, Entropy, _scope);
            var plainText = Encoding.UTF8.GetString(plainBytes);
            var parts = plainText.Split(_delim);
            // Text with no delimiter splits into one part, so both values come back null.
            if(parts.Length != 2)
            {
                return new Tuple<DateTime?, DateTime?>(expiration, appLastUse);
            }

            expiration = ToDateFormat(parts[0]);
            appLastUse = ToDateFormat(parts[1]);
            return new Tuple<DateTime?, DateTime?>(expiration, appLastUse);
        }

        private string GetTimeFile()
        {
            // The folder is created on demand, so Serialize works on first use without any setup.
            var clientFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _entryAssemblyGuid.ToString());
            if (!Directory.Exists(clientFolder))
            {
                Directory.CreateDirectory(clientFolder);
            }
            var file = Path.Combine(clientFolder, "record.dll");
            return file;
        }

        private string ToTextFormat(DateTime? date)
        {
            if (!date.HasValue || date == null)
            {
                return string.Empty;
            }

            return date.Value.ToString(_format);
        }

        private DateTime? ToDateFormat(string value)
        {
            // Empty text, written for null, fails the exact parse and comes back as null; a parsed
            // value has Kind Unspecified.
            if (DateTime.TryParseExact(value, _format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result))
            {
                return result;
            }

            return null;
        }
    }
}
