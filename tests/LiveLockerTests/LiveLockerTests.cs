using System;
using System.Linq;
using System.Windows.Forms;
using CoreLiveLockerUIClient.AppCode;
using CoreLiveLockerUIClient.UI;
using CoreLockerClientOperations;
using CoreServiceDTO.Contracts;
using LicenceServer;
using Xunit;

[assembly: System.Runtime.InteropServices.Guid("3f1c2a7e-9b0d-4e5a-8c61-2d7f4b9e0a13")]

namespace Tests.LiveLockerTests
{
    public class LiveLockerTests
    {
        /// <summary>
        /// Built from the same GUID as the assembly attribute above.
        /// </summary>
        private static readonly TimeFile TimeFile = new TimeFile(Guid.Parse("3f1c2a7e-9b0d-4e5a-8c61-2d7f4b9e0a13"));

        public LiveLockerTests()
        {
            // Set in the constructor, which xUnit runs before every test. It points
            // LOCKER_SERVICE_HOST at this machine, where LockerServer listens.
            Environment.SetEnvironmentVariable("LOCKER_SERVICE_HOST", "http://localhost");
        }

        private static LiveLocker NewLocker()
        {
            var info = new RestApiClientInfo { AppNameId = 7, AppVer = 1, VatId = "123456789", Sn = "SN-0001" };
            return new LiveLocker(info, typeof(LiveLockerTests).Assembly, null);
        }

        [Fact]
        public void UnlockApplicationAgainstTheStandInServerShowsFrmLockerRefusesAndResetsTheOfflineDates()
        {
            // Seeds an expiration two days ahead and a last use of yesterday, so that clearing
            // them after the refusal can be seen.
            TimeFile.Serialize(DateTime.Now.AddDays(2), DateTime.Now.AddDays(-1));
            using (var server = new LockerServer(443, 444))
            using (var closer = new DialogCloser())
            {
                var locker = NewLocker();

                Assert.False(locker.UnlockApplication());

                Assert.Equal(new[] { "FrmLocker" }, closer.Closed);
                // Two GET Test/api calls come before the status request, and nothing else reaches
                // the server.
                Assert.Equal(new[] { "GET Test/api", "GET Test/api", "POST License/statuses" }, server.Requests);
            }
            // Once the refusal is over, both dates read back as null.
            Assert.Equal(Tuple.Create<DateTime?, DateTime?>(null, null), TimeFile.Deserialize());
        }

        [Fact]
        public void TheClientFallsBackToTheSecondPort()
        {
            // Only LockerServicePorts.AlternativePort has a listener, so a connection here means
            // the client reached that port.
            using (var server = new LockerServer((int)LockerServicePorts.AlternativePort))
            {
                var locker = NewLocker();

                Assert.True(locker.ConnectionEstablished);
                Assert.True(locker.TryConnectWithServer());
            }
        }

        [Fact]
        public void WithoutAServerUnlockApplicationOpensTheOfflineWindow()
        {
            // With no server and no saved dates, unlocking succeeds offline and shows a message
            // box. It writes an expiration four days ahead, with a minute allowed for the run, and
            // no last use.
            TimeFile.Serialize(null, null);
            using (var closer = new DialogCloser())
            {
                Assert.True(NewLocker().UnlockApplication());
                Assert.Contains("MessageBoxForm", closer.Closed);
                var (expiration, lastUse) = TimeFile.Deserialize();
                Assert.InRange(expiration.Value, DateTime.Now.AddDays(4).AddMinutes(-1), DateTime.Now.AddDays(4));
                Assert.Null(lastUse);

                // A second offline unlock keeps the expiration already written rather than moving
                // it on.
                Assert.True(NewLocker().UnlockApplication());
                Assert.Equal(expiration, TimeFile.Deserialize().Item1);

                // Once the expiration has passed, unlocking offline fails.
                TimeFile.Serialize(DateTime.Now.AddMinutes(-1), null);
                Assert.False(NewLocker().UnlockApplication());
            }
        }

        [Fact]
        public void FrmLockerRequestsATrialByEmailAndShowsTheServersRefusal()
        {
            string trialStatus = null;
            using (var server = new LockerServer(443))
            using (var closer = new DialogCloser(form =>
            {
                // trialStatus is set after the first pass, so the trial is requested only once and
                // only from FrmLocker.
                if (trialStatus != null || !(form is FrmLocker)) return false;
                form.Controls["txtEmail"].Text = "μηχανικός@παράδειγμα.ελ";
                ((Button)form.Controls["btnRequestTrial"]).PerformClick();
                // Read as soon as the click returns, so the server's NoTrial answer must already
                // be on the label by then.
                trialStatus = form.Controls["lblTrial"].Text;
                return false;
            }))
            {
                var locker = NewLocker();
                locker.ShowLicenseInformation();

                Assert.Equal(new[] { "FrmLocker" }, closer.Closed);
                Assert.Equal("POST Trial/email", server.Requests.Last());
                Assert.StartsWith("Δοκιμαστική χρήση: NoTrial", trialStatus);
            }
        }
    }
}
