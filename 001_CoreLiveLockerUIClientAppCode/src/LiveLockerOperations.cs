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
            DetermineLicenseStatus(_service.RegisterPermanentAsync<RestApiClientInfo>, ErrorCode.RegisterPermanentSilently, LockStatus.Ok);
        }

        internal void RegisterPermanent()
        {
            DetermineLicenseStatus(_service.RegisterPermanentAsync<RestApiClientInfo>, ErrorCode.RegisterPermanent, LockStatus.Ok);
        }

        internal void ParkCurrentMachine()
        {
            DetermineLicenseStatus(_service.ParkCurrentMachineAsync<RestApiClientInfo>, ErrorCode.ParkCurrentMachine, LockStatus.NeedsRegister);
        }

        internal void ParkNonCurrentMachines()
        {
            DetermineLicenseStatus(_service.ParkNonCurrentMachineAsync<RestApiClientInfo>, ErrorCode.ParkNonCurrentMachines, LockStatus.NeedsRegister, LockStatus.Ok);
        }

        internal void SendConfirmationEmail()
        {
            DetermineTrialResponse(_service.SendConfirmationEmailAsync, ErrorCode.SendConfirmationEmail, TrialLicenseStatus.TrialUnconfirmed);
        }

        internal void ConfirmTrialCode()
        {
            DetermineTrialResponse(_service.ConfirmTrialCodeAsync, ErrorCode.ConfirmTrialCode, TrialLicenseStatus.TrialOngoing);
        }

        private void DetermineLicenseStatus(Func<IClientInfoDTO, System.Threading.Tasks.Task<(RestApiClientInfo, CoreServiceDTO.ErrorDTO.ServiceErrorsContainer)>> call, ErrorCode code, params LockStatus[] expectedStatuses)
        {
            try
            {
                _statusReader.DetermineLicenseStatus(call, expectedStatuses);
                TrialResponse = _statusReader.TrialResponse;
            }
            catch (Exception ex)
            {
                HandleServiceExceptions(ex, code);
            }
        }

        private void DetermineTrialResponse(Func<IClientInfoDTO, System.Threading.Tasks.Task<(TrialResponse, CoreServiceDTO.ErrorDTO.ServiceErrorsContainer)>> call, ErrorCode code, params TrialLicenseStatus[] expectedStatuses)
        {
            try
            {
                _statusReader.DetermineTrialResponse(call, expectedStatuses);
                TrialResponse = _statusReader.TrialResponse;
            }
            catch (Exception ex)
            {
                HandleServiceExceptions(ex, code);
            }
        }
    }
}
