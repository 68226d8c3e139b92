/*
 * Gates use of the host application on license and trial statuses from a REST locker service,
 * falling back to a time-limited offline mode when the service can't be reached. The LiveLocker
 * constructor fills in the machine's identity and builds the Offline store from the entry
 * assembly's GUID. It then probes each LockerServicePorts value until one answers; a null service
 * afterwards means no connection. UnlockApplication either checks the offline window or, when
 * connected, refreshes statuses and, if needed, shows FrmLocker. ServiceStatusReader runs service
 * calls that write into the shared ClientInfo: it retries once after a pause on service errors,
 * then repeats with the machine's other MAC addresses.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CoreLockerClientOperations;
using CoreLiveLockerUIClient.AppCode.Exceptions;
using CoreLiveLockerUIClient.AppCode.Crypto;
using CoreServiceDTO.Contracts;
using CoreLiveLockerUIClient.UI;
using System.Text;

namespace CoreLiveLockerUIClient.AppCode
{
    public partial class LiveLocker
    {
        private readonly Assembly _entryAssembly;
        private readonly Offline _offline;
        private readonly ILockerServiceApi _service;
        /// <summary>
        /// The same extractor instance is handed to the status reader, which sweeps its local MAC
        /// addresses.
        /// </summary>
        private readonly MacAddressExtractor _macAddressExtractor = new MacAddressExtractor();
        private readonly ServiceStatusReader _statusReader;

        /// <summary>
        /// This is the caller's RestApiClientInfo object; the constructor writes the MAC address
        /// and CPU id into it, and the status reader later changes its LockStatus and MacAddress in
        /// place.
        /// </summary>
        protected internal IClientInfoDTO ClientInfo { get; }
        protected internal TrialResponse TrialResponse { get; private set; }

        public string VatId => ClientInfo.VatId;
        public string Sn => ClientInfo.Sn;
        public string EulaFile { get; set; }
        /// <summary>
        /// _service is readonly and set only in the constructor, so this stays true for the
        /// object's life even when later TryConnectWithServer calls fail.
        /// </summary>
        public bool ConnectionEstablished => _service != null;

        public LiveLocker(RestApiClientInfo info, Assembly entryAssembly, string eulafile)
        {

            if (entryAssembly == null)
            {
                throw new ArgumentNullException(nameof(entryAssembly));
            }

            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }


            ClientInfo = info;
            _entryAssembly = entryAssembly;

            TrialResponse = new TrialResponse();
            EulaFile = eulafile;

            // LockStatus starts at NoLicense before any service call is made.
            ResetLicenseAndTrialStatus();

            try
            {
                // Single throws when the assembly carries no GuidAttribute or more than one, and
                // Guid.Parse throws on a malformed value; each case becomes an
                // AssemblyGuidException.
                _offline = new Offline(Guid.Parse(entryAssembly.GetCustomAttributes(typeof(GuidAttribute), true).OfType<GuidAttribute>().Single().Value));
            }
            catch (Exception ex)
            {
                throw new AssemblyGuidException(_entryAssembly, ex);
            }

            try
            {
                // A failure in either lookup aborts construction with MacAddressException.
                ClientInfo.MacAddress = _macAddressExtractor.GetMacAddress();
                ClientInfo.CpuId = _macAddressExtractor.GetCpuId();
            }
            catch (Exception ex)
            {
                throw new MacAddressException(ex);
            }

            var tryCounter = 0;
            // Ports are tried in the order Enum.GetValues returns them.
            var ports = Enum.GetValues(typeof(LockerServicePorts)).Cast<LockerServicePorts>().ToList();
            while (_service == null && tryCounter < ports.Count)
            {
                // The client is assigned before the test because ConnectionEstablished is just
                // _service != null. If the first port fails and the second answers, the loop runs
                // twice and keeps the second client.
                _service = new LockerServiceRestApi(ports.ElementAt(tryCounter++));

                if (!TryConnectWithServer())
                {
                    _service = null;
                }
            }

            // Created even when no port answered.
            _statusReader = new ServiceStatusReader(ClientInfo, TrialResponse, _macAddressExtractor);
        }

        public bool UnlockApplication()
        {
            // Reloads the stored dates, so the check uses the last saved state rather than what
            // the constructor read.
            _offline.Deserialize();

            var isConnected = TryConnectWithServer();

            bool enableLockerForm;
            // When connected, the && short-circuits, so the offline check is skipped and no
            // offline window is opened.
            if (!isConnected && _offline.CanApplicationBeUsedOffline())
            {
                enableLockerForm = true;
            }
            else if (isConnected && EnableLockerForm())
            {
                enableLockerForm = true;
            }
            else
            {
                enableLockerForm = false;
            }

            // Only an active or unlockable trial that ends enabled records a last-use date. Any
            // other outcome with the server reached clears the offline dates, so the offline
            // period starts fresh next time; offline, the stored period is kept.
            var isInTrialMode = TrialResponse.TrialStatus == TrialLicenseStatus.TrialOngoing || TrialResponse.TrialStatus == TrialLicenseStatus.TrialUnconfirmed;
            if (enableLockerForm && isInTrialMode)
            {
                _offline.SetLastUseDate();
            }
            else if (isConnected)
            {
                _offline.ResetDates();
            }

            // The offline notice is shown only when access is granted without the server.
            if (enableLockerForm && !isConnected)
            {
                _offline.ShowOffLineMessage();
            }

            return enableLockerForm;
        }

        public void ShowLicenseInformation()
        {
            try
            {
                // Without a connection, nothing is shown and no error message appears.
                if (ConnectionEstablished)
                {
                    UpdateStatuses();
                    new FrmLocker(this).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                HandleServiceExceptions(ex, ErrorCode.ShowLicenseInformation);
            }
        }

        public bool TryConnectWithServer()
        {
            if (ConnectionEstablished)
            {
                try
                {
                    // Task.Run moves the async call to the thread pool, so blocking here from the
                    // UI thread does not wait on a continuation queued to that same thread. Any
                    // non-empty reply counts as connected; an empty reply or any exception gives
                    // false.
                    return !string.IsNullOrEmpty(Task.Run(() => _service.TestServiceConnectionAsync("testing")).GetAwaiter().GetResult());
                }
                catch
                {
                    // do nothing
                }
            }

            return false;
        }

        public string AssemblyDetails()
        {
            return $"{_entryAssembly.GetName().Name} version {_entryAssembly.GetName().Version}";
        }

        /// <summary>
        /// Runs the offline check and then saves whatever dates the check left.
        /// </summary>
        public bool TestOffLine()
        {
            var result = _offline.CanApplicationBeUsedOffline();
            _offline.Serialize();
            return result;
        }

        /// <summary>
        /// A NeedsRegister lock is first registered silently. If the lock status is then Ok, access
        /// is granted without the form. Otherwise the user decides through FrmLocker, and only
        /// DialogResult.OK grants access.
        /// </summary>
        private bool EnableLockerForm()
        {
            if (!ConnectionEstablished)
            {
                return false;
            }
            try
            {
                UpdateStatuses();
                if (ClientInfo.LockStatus == LockStatus.NeedsRegister)
                {
                    RegisterPermanentSilently();
                }
                if (ClientInfo.LockStatus == LockStatus.Ok)
                {
                    return true;
                }

                return new FrmLocker(this).ShowDialog() == DialogResult.OK;

            }
            catch (Exception ex)
            {
                // A failure in the refresh, the silent registration or the dialog resets statuses,
                // shows the EnableLockerForm code and denies access.
                HandleServiceExceptions(ex, ErrorCode.EnableLockerForm);
                return false;
            }
        }

        private void ResetLicenseAndTrialStatus()
        {
            ClientInfo.LockStatus = LockStatus.NoLicense;
            TrialResponse = new TrialResponse();
        }

        /// <summary>
        /// Statuses are reset before the message, so no earlier license or trial state remains
        /// after a failure; the user sees only the numeric code.
        /// </summary>
        private void HandleServiceExceptions(Exception ex, ErrorCode code)
        {


            ResetLicenseAndTrialStatus();

            ShowMessageToUser(code);
        }

        /// <summary>
        /// Builds the code line, then the type, message and inner message of each inner exception
        /// of an AggregateException, or of the exception itself; a missing inner exception adds an
        /// empty line.
        /// </summary>
        private static void ShowMessageToDeveloper(Exception exception, ErrorCode code)
        {
            var messageStringBuilder = new StringBuilder();

            void WriteInStringBuilder(Exception ex)
            {
                messageStringBuilder.AppendLine(ex.GetType().Name);
                messageStringBuilder.AppendLine(ex.Message);
                messageStringBuilder.AppendLine(ex.InnerException?.Message);
            }

            messageStringBuilder.AppendLine("Error code: " + (int)code);
            if (exception is AggregateException aggregateException)
            {
                foreach (var exc in aggregateException.InnerExceptions)
                {
                    WriteInStringBuilder(exc);
                }
            }
            else
            {
                WriteInStringBuilder(exception);
            }

            ShowMessage(messageStringBuilder.ToString());
        }

        /// <summary>
        /// The extra message is appended directly after the sentence, with no separator.
        /// </summary>
        private static void ShowMessageToUser(ErrorCode code, string message = "")
        {
            ShowMessage($"Σφάλμα {(int)code} κατά την επικοινωνία με τον διακομιστή αδειών." + message);
        }

        private static void ShowMessage(string message)
        {
            MessageBox.Show(message, "Άδεια χρήσης", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

    }

    /// <summary>
    /// Runs one service call against the shared ClientInfo and checks the statuses it returns. On a
    /// service error it retries once after a pause, then repeats the call with each other local MAC
    /// address. Results land in ClientInfo.LockStatus and in TrialResponse.
    /// </summary>
    class ServiceStatusReader
    {
        private readonly IClientInfoDTO _clientInfo;
        private TrialResponse _trialResponse;
        private readonly MacAddressExtractor _macAddressExtractor;
        /// <summary>
        /// Pause in milliseconds before the single retry that follows a service error.
        /// </summary>
        private readonly int _threadSleepTime = 2000;

        internal TrialResponse TrialResponse => _trialResponse;

        internal ServiceStatusReader(IClientInfoDTO clientInfo, TrialResponse trialResponse, MacAddressExtractor macAddressExtractor)
        {
            _clientInfo = clientInfo ?? throw new ArgumentNullException(nameof(clientInfo));
            // Holds the starting trial response; each Determine call assigns a new object to the
            // field rather than changing this one, and TrialResponse exposes the current one.
            _trialResponse = trialResponse ?? throw new ArgumentNullException(nameof(trialResponse)); ;
            _macAddressExtractor = macAddressExtractor ?? throw new ArgumentNullException(nameof(macAddressExtractor));
        }

        /// <summary>
        /// The call is treated as successful only when both statuses are in the expected sets. A
        /// null response counts as LockStatus.NoLicense with an empty TrialResponse.
        /// </summary>
        internal void DetermineStatuses(Func<IClientInfoDTO, Task<(AllStatusesDTO statusesDTO, CoreServiceDTO.ErrorDTO.ServiceErrorsContainer errors)>> call,
            LockStatus[] expectedLockStatuses,
            TrialLicenseStatus[] expectedTrialStatuses)
        {
            bool tryOneMoreTime;

            bool DetermineStatuses()
            {
                // .Result wraps any failure of the call in an AggregateException, which escapes to
                // the caller of DetermineStatuses.
                var result = Task.Run(async () => { return await call(_clientInfo); }).Result;

                var response = result.statusesDTO;
                var sec = result.errors;

                _clientInfo.LockStatus = response?.ClientInfo?.LockStatus ?? LockStatus.NoLicense;
                _trialResponse = response?.TrialResponse ?? new TrialResponse();

                if (expectedLockStatuses.Contains(_clientInfo.LockStatus) && expectedTrialStatuses.Contains(_trialResponse.TrialStatus))
                {
                    return true;
                }

                // An unexpected status without an error container returns false with no message,
                // so the caller moves on to the next MAC address.
                if (sec == null)
                {
                    return false;
                }

                // Trace: the first call fails with errors while the flag is true, so it sleeps 2
                // s, clears the flag and calls again. If that nested call matches, the flag is
                // restored and true is returned. If it fails with errors too, the nested call
                // shows a message, this level shows another, and the flag stays false, so later
                // MAC attempts get no retry.
                if (tryOneMoreTime)
                {
                    System.Threading.Thread.Sleep(_threadSleepTime);
                    tryOneMoreTime = false;
                    if (DetermineStatuses())
                    {
                        tryOneMoreTime = true;
                        return true;
                    }
                }

                ResetLicenseAndTrialStatus();
                ShowServiceErrorMessage(ErrorCode.DetermineStatuses, sec);

                return false;
            }

            // Both statuses start from NoLicense and an empty response, so a failed run leaves no
            // earlier result behind.
            ResetLicenseAndTrialStatus();

            tryOneMoreTime = true;

            if (DetermineStatuses())
            {
                return;
            }

            // The filter is evaluated lazily against the current MacAddress, which each iteration
            // changes. The address that matched is kept in ClientInfo; if none matches, the last
            // one tried stays there.
            foreach (var mac in _macAddressExtractor.LocalMachineMacAddresses.Where(mac => mac != _clientInfo.MacAddress))
            {
                _clientInfo.MacAddress = mac;
                if (DetermineStatuses())
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Same retry and MAC sweep as DetermineStatuses, but only LockStatus is checked. An empty
        /// expectedStatuses never matches.
        /// </summary>
        internal void DetermineLicenseStatus<T>(Func<IClientInfoDTO, Task<(T statusesDTO, CoreServiceDTO.ErrorDTO.ServiceErrorsContainer errors)>> call, params LockStatus[] expectedStatuses)
            where T : IClientInfoDTO
        {
            bool tryOneMoreTime;

            bool DetermineLicenseStatus()
            {
                // A null call returns false without contacting the service, so every MAC attempt
                // fails as well, though MacAddress still changes.
                if (call == null)
                {
                    return false;
                }

                var result = Task.Run(async () => { return await call(_clientInfo); }).Result;

                var response = result.statusesDTO;
                var sec = result.errors;

                _clientInfo.LockStatus = response != null ? response.LockStatus : LockStatus.NoLicense;
                if (expectedStatuses.Contains(_clientInfo.LockStatus))
                {
                    return true;
                }

                if (sec == null)
                {
                    return false;
                }

                if (tryOneMoreTime)
                {
                    System.Threading.Thread.Sleep(_threadSleepTime);
                    tryOneMoreTime = false;
                    if (DetermineLicenseStatus())
                    {
                        tryOneMoreTime = true;
                        return true;
                    }
                }

                ResetLicenseAndTrialStatus();
                ShowServiceErrorMessage(ErrorCode.DetermineLicenseStatus, sec);

                return false;
            }

            // Only LockStatus is reset here; the trial response is cleared only when a service
            // error triggers the full reset.
            _clientInfo.LockStatus = LockStatus.NoLicense;

            tryOneMoreTime = true;
            if (DetermineLicenseStatus())
            {
                return;
            }

            foreach (var mac in _macAddressExtractor.LocalMachineMacAddresses.Where(mac => mac != _clientInfo.MacAddress))
            {
                _clientInfo.MacAddress = mac;
                if (DetermineLicenseStatus())
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Same pattern for the trial status only; ClientInfo.LockStatus is left alone unless a
        /// service error resets both.
        /// </summary>
        internal void DetermineTrialResponse(Func<IClientInfoDTO, Task<(TrialResponse statusesDTO, CoreServiceDTO.ErrorDTO.ServiceErrorsContainer errors)>> call, params TrialLicenseStatus[] expectedStatuses)
        {
            bool tryOneMoreTime;

            bool DetermineTrialResponse()
            {
                if (call == null)
                {
                    return false;
                }

                var result = Task.Run(async () => { return await call(_clientInfo); }).Result;

                var response = result.statusesDTO;
                var sec = result.errors;

                _trialResponse = response ?? new TrialResponse();
                if (expectedStatuses.Contains(_trialResponse.TrialStatus))
                {
                    return true;
                }

                if (sec == null)
                {
                    return false;
                }

                if (tryOneMoreTime)
                {
                    System.Threading.Thread.Sleep(_threadSleepTime);
                    tryOneMoreTime = false;
                    if (DetermineTrialResponse())
                    {
                        tryOneMoreTime = true;
                        return true;
                    }
                }

                ResetLicenseAndTrialStatus();
                ShowServiceErrorMessage(ErrorCode.DetermineTrialStatus, sec);

                return false;
            }

            // Starts from an empty response, so a run with no match leaves no earlier trial state.
            _trialResponse = new TrialResponse();

            tryOneMoreTime = true;

            if (DetermineTrialResponse())
            {
                return;
            }

            foreach (var mac in _macAddressExtractor.LocalMachineMacAddresses.Where(mac => mac != _clientInfo.MacAddress))
            {
                _clientInfo.MacAddress = mac;
                if (DetermineTrialResponse())
                {
                    return;
                }
            }
        }

        private void ResetLicenseAndTrialStatus()
        {
            _clientInfo.LockStatus = LockStatus.NoLicense;
            _trialResponse = new TrialResponse();
        }

        /// <summary>
        /// Shows the numeric code with the same wording LiveLocker uses for its user messages.
        /// </summary>
        private static void ShowServiceErrorMessage(ErrorCode code, CoreServiceDTO.ErrorDTO.ServiceErrorsContainer sec)
        {
            MessageBox.Show($"Σφάλμα {(int)code} κατά την επικοινωνία με τον διακομιστή αδειών.", "Άδεια χρήσης",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
}
