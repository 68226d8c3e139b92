using System;
using CoreLiveLockerUIClient.AppCode.Exceptions;
using CoreServiceDTO.Contracts;

namespace CoreLiveLockerUIClient.AppCode
{
    /// <summary>
    /// The licence operations: each asks the server through the status reader for the status its
    /// name implies, then takes the trial response the reader kept.
    /// </summary>
    public partial class LiveLocker
    {
        private void UpdateStatuses()
        {
            // Any answer is a status to show, so every value of both enums is accepted.
            _statusReader.DetermineStatuses(_service.GetAllStatuses,
                (LockStatus[])Enum.GetValues(typeof(LockStatus)),
                (TrialLicenseStatus[])Enum.GetValues(typeof(TrialLicenseStatus)));
            TrialResponse = _statusReader.TrialResponse;
        }

        private void RegisterPermanentSilently()
        {
            CallService(() => _statusReader.DetermineLicenseStatus<RestApiClientInfo>(_service.RegisterPermanentAsync<RestApiClientInfo>, LockStatus.Ok), ErrorCode.RegisterPermanentSilently);
        }

        internal void RegisterPermanent()
        {
            CallService(() => _statusReader.DetermineLicenseStatus<RestApiClientInfo>(_service.RegisterPermanentAsync<RestApiClientInfo>, LockStatus.Ok), ErrorCode.RegisterPermanent);
        }

        internal void ParkCurrentMachine()
        {
            CallService(() => _statusReader.DetermineLicenseStatus<RestApiClientInfo>(_service.ParkCurrentMachineAsync<RestApiClientInfo>, LockStatus.NeedsRegister), ErrorCode.ParkCurrentMachine);
        }

        internal void ParkNonCurrentMachines()
        {
            CallService(() => _statusReader.DetermineLicenseStatus<RestApiClientInfo>(_service.ParkNonCurrentMachineAsync<RestApiClientInfo>, LockStatus.NeedsRegister, LockStatus.Ok), ErrorCode.ParkNonCurrentMachines);
        }

        internal void SendConfirmationEmail()
        {
            CallService(() => _statusReader.DetermineTrialResponse(_service.SendConfirmationEmailAsync, TrialLicenseStatus.TrialUnconfirmed), ErrorCode.SendConfirmationEmail);
        }

        internal void ConfirmTrialCode()
        {
            CallService(() => _statusReader.DetermineTrialResponse(_service.ConfirmTrialCodeAsync, TrialLicenseStatus.TrialOngoing), ErrorCode.ConfirmTrialCode);
        }

        /// <summary>
        /// Runs one status reader call and takes the trial response it kept; on an exception the
        /// statuses are reset and the operation's error code shown.
        /// </summary>
        private void CallService(Action call, ErrorCode code)
        {
            try
            {
                call();
                TrialResponse = _statusReader.TrialResponse;
            }
            catch (Exception ex)
            {
                HandleServiceExceptions(ex, code);
            }
        }
    }
}
