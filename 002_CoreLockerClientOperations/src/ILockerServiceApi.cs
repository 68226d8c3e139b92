/*
 * Declares the contract for talking to a remote locker service: license status, permanent
 * registration, machine parking, the trial flow, a combined status query, and two connectivity
 * checks. Each data call takes client info and returns a result paired with an error container.
 */
using CoreServiceDTO.Contracts;
using CoreServiceDTO.ErrorDTO;
using System.Threading.Tasks;

namespace CoreLockerClientOperations
{
    /// <summary>
    /// The integer value of each member is placed directly into the service base address as the
    /// port number.
    /// </summary>
    public enum LockerServicePorts
    {
        PrimaryPort = 443,
        AlternativePort = 444
    }


    public interface ILockerServiceApi
    {
        Task<(T, ServiceErrorsContainer)> GetLicenseStatusAsync<T>(IClientInfoDTO info)
            where T : IClientInfoDTO;

        Task<(T, ServiceErrorsContainer)> ParkCurrentMachineAsync<T>(IClientInfoDTO info)
            where T : IClientInfoDTO;

        Task<(T, ServiceErrorsContainer)> ParkNonCurrentMachineAsync<T>(IClientInfoDTO info)
            where T : IClientInfoDTO;

        Task<(T, ServiceErrorsContainer)> RegisterPermanentAsync<T>(IClientInfoDTO info)
            where T : IClientInfoDTO;

        Task<(TrialResponse, ServiceErrorsContainer)> GetTrialStatusAsync(IClientInfoDTO info);

        Task<(TrialResponse, ServiceErrorsContainer)> SendConfirmationEmailAsync(IClientInfoDTO info);

        Task<(TrialResponse, ServiceErrorsContainer)> ConfirmTrialCodeAsync(IClientInfoDTO info);

        Task<(AllStatusesDTO, ServiceErrorsContainer)> GetAllStatuses(IClientInfoDTO info);


        Task<string> TestDbConnectionAsync();

        Task<string> TestServiceConnectionAsync(string message);
    }
}
