/*
 * Exercises four pieces of the licence client: the offline usage window, the email check, the
 * licence status loop that retries and switches MAC addresses, and the REST client's handling of
 * answers other than 200. The offline test builds Offline and TimeFile from one Guid, so both work
 * on the same record under the user's application data folder. Between checks it rewrites the
 * stored expiry and last-use pair. The status test replaces the service call with a lambda that
 * records each MAC address it is given, and DialogCloser collects the names of the forms it closes
 * so shown messages can be counted. The REST test answers from a local HttpListener.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using CoreLiveLockerUIClient.AppCode;
using CoreLiveLockerUIClient.AppCode.Crypto;
using CoreLockerClientOperations;
using CoreServiceDTO.Contracts;
using CoreServiceDTO.ErrorDTO;
using Xunit;

namespace Tests.LiveLockerTests
{
    public class OfflineTests
    {
        [Fact]
        public void TheOfflineWindowOpensOnFirstUseAndClosesOnExpiryClockMovedBackOrUnreadableFile()
        {
            // A new Guid means no record exists yet, so the first check below takes the first-use
            // path.
            var guid = Guid.NewGuid();
            var timeFile = new TimeFile(guid);

            Assert.True(new Offline(guid).CanApplicationBeUsedOffline());
            var (expiration, lastUse) = timeFile.Deserialize();
            // The one-minute lower bound covers the time between the write inside Offline and this
            // DateTime.Now call. For example, if PERIOD were 30 and the record was written at
            // 10:00, the expiry must fall between 9:59 and 10:00 thirty days later.
            Assert.InRange(expiration.Value, DateTime.Now.AddDays(Offline.PERIOD).AddMinutes(-1), DateTime.Now.AddDays(Offline.PERIOD));
            Assert.Null(lastUse);

            // An expiry one day ahead with a last use an hour ago is inside the window.
            timeFile.Serialize(DateTime.Now.AddDays(1), DateTime.Now.AddHours(-1));
            Assert.True(new Offline(guid).CanApplicationBeUsedOffline());

            // Once the expiry is a minute past, the check fails and the record is reset, so both
            // values read back as null.
            timeFile.Serialize(DateTime.Now.AddMinutes(-1), null);
            Assert.False(new Offline(guid).CanApplicationBeUsedOffline());
            Assert.Equal(Tuple.Create<DateTime?, DateTime?>(null, null), timeFile.Deserialize());

            // A last use an hour in the future means the clock was moved back, which closes the
            // window even though the expiry is still ahead.
            timeFile.Serialize(DateTime.Now.AddDays(1), DateTime.Now.AddHours(1));
            Assert.False(new Offline(guid).CanApplicationBeUsedOffline());

            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), guid.ToString(), "record.dll");
            // Attributes are reset to Normal so the overwrite is not blocked by a read-only or
            // hidden flag on the record.
            File.SetAttributes(path, FileAttributes.Normal);
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            // Three bytes cannot be decrypted, so Deserialize throws, while
            // CanApplicationBeUsedOffline reports false rather than passing the exception on.
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() => timeFile.Deserialize());
            Assert.False(new Offline(guid).CanApplicationBeUsedOffline());
        }

        [Fact]
        public void EmailVerifierAcceptsAddressesWithADottedDomainAndRejectsTheRest()
        {
            Assert.True(EmailVerifier.IsValidEmail("user@example.gr"));
            Assert.True(EmailVerifier.IsValidEmail("μηχανικός@παράδειγμα.ελ"));
            Assert.False(EmailVerifier.IsValidEmail(" "));
            Assert.False(EmailVerifier.IsValidEmail("user@example"));
            Assert.False(EmailVerifier.IsValidEmail("user@.gr"));
        }

        [Fact]
        public void TheStatusReaderRetriesOnceOnServerErrorsThenTriesTheOtherMacAddresses()
        {
            // info starts on AAAA and the extractor lists AAAA then BBBB, so BBBB is the only
            // other address to fall back to.
            var info = new RestApiClientInfo { MacAddress = "AAAA" };
            var extractor = new MacAddressExtractor();
            extractor.LocalMachineMacAddresses.AddRange(new[] { "AAAA", "BBBB" });
            var reader = new ServiceStatusReader(info, new TrialResponse(), extractor);
            var macs = new List<string>();

            using (var closer = new DialogCloser())
            {
                // The lambda takes the place of the service call: AAAA always gets an error
                // container, and BBBB gets a reply with LockStatus.Ok.
                reader.DetermineLicenseStatus(i =>
                {
                    macs.Add(i.MacAddress);
                    return Task.FromResult(i.MacAddress == "BBBB"
                        ? (new RestApiClientInfo { LockStatus = LockStatus.Ok }, (ServiceErrorsContainer)null)
                        : ((RestApiClientInfo)null, new ServiceErrorsContainer { ErrorMessage = "down" }));
                }, LockStatus.Ok);

                // AAAA is tried twice, the server error earning one retry, before BBBB succeeds.
                // The reply's status is written back into info, and a message box about the error
                // was shown and closed.
                Assert.Equal(new[] { "AAAA", "AAAA", "BBBB" }, macs);
                Assert.Equal(LockStatus.Ok, info.LockStatus);
                Assert.Contains("MessageBoxForm", closer.Closed);
                var messages = closer.Closed.Count;

                // A real answer that is not the expected one gets no retry and no message.
                macs.Clear();
                // Every address now answers OtherActive, which is a real reply but not the
                // expected Ok.
                reader.DetermineLicenseStatus(i =>
                {
                    macs.Add(i.MacAddress);
                    return Task.FromResult((new RestApiClientInfo { LockStatus = LockStatus.OtherActive }, (ServiceErrorsContainer)null));
                }, LockStatus.Ok);

                // The first run left info on BBBB, so BBBB is tried first and AAAA next; only
                // those first two calls are checked.
                Assert.Equal(new[] { "BBBB", "AAAA" }, macs.Take(2));
                Assert.Equal(LockStatus.OtherActive, info.LockStatus);
                Assert.Equal(messages, closer.Closed.Count);
            }
        }

        [Fact]
        public async Task PostAnswersOtherThan200ComeBackAsErrorTuples()
        {
            // The client takes its host from this variable and, as the listener prefix shows,
            // posts to port 443 under rest_locker.
            Environment.SetEnvironmentVariable("LOCKER_SERVICE_HOST", "http://localhost");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:443/rest_locker/");
            listener.Start();
            // The server answers the first request with 401 and the second with 500, each with a
            // body naming its code, and then stops.
            var answers = Task.Run(async () =>
            {
                foreach (var code in new[] { 401, 500 })
                {
                    var context = await listener.GetContextAsync();
                    var body = Encoding.UTF8.GetBytes("answer " + code);
                    context.Response.StatusCode = code;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });

            using (var api = new LockerServiceRestApi())
            {
                // A 401 comes back with the fixed message "Post service error" and an
                // UnauthorizedAccessException that carries the response body.
                var (info, unauthorized) = await api.GetLicenseStatusAsync<RestApiClientInfo>(new RestApiClientInfo());
                Assert.Null(info);
                Assert.Equal("Post service error", unauthorized.ErrorMessage);
                Assert.Equal("answer 401", Assert.IsType<UnauthorizedAccessException>(unauthorized.Exception).Message);

                // Any other code that is not 200 puts the body in ErrorMessage and leaves
                // Exception null.
                var (trial, failed) = await api.GetTrialStatusAsync(new RestApiClientInfo());
                Assert.Null(trial);
                Assert.Equal("answer 500", failed.ErrorMessage);
                Assert.Null(failed.Exception);
            }
            // Awaiting the server task brings out any exception it raised before the listener is
            // closed.
            await answers;
            listener.Close();
        }
    }
}
