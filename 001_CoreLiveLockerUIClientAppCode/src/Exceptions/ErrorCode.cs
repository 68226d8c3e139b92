/*
 * Numeric codes 111 to 122 that the error messages print, so a user report shows which licensing
 * step failed.
 */
namespace CoreLiveLockerUIClient.AppCode.Exceptions
{
    public enum ErrorCode
    {
        Constructor = 111,
        DetermineLicenseStatus = 112,
        DetermineTrialStatus = 113,
        ShowLicenseInformation = 114,
        RegisterPermanent = 115,
        RegisterPermanentSilently = 116,
        ParkCurrentMachine = 117,
        ParkNonCurrentMachines = 118,
        SendConfirmationEmail = 119,
        ConfirmTrialCode = 120,
        EnableLockerForm = 121,
        DetermineStatuses = 122
    }
}
