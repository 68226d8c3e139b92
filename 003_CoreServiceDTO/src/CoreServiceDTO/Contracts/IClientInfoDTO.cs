/*
 * Declares the client and license fields that a client-info contract exposes, including trial
 * settings, SMTP sending settings and the current lock status.
 */
namespace CoreServiceDTO.Contracts
{
    public interface IClientInfoDTO
    {
        int AppNameId { get; set; }
        int AppVer { get; set; }
        string CpuId { get; set; }
        int DeactivationDaysThreshold { get; set; }
        int IssuerId { get; set; }
        string MacAddress { get; set; }
        string RequestTrialEmail { get; set; }
        string Sn { get; set; }
        string TrialConfirmationCode { get; set; }
        int TrialPeriod { get; set; }
        string VatId { get; set; }

        string SmtpServer { get; set; }
        string SmtpUser { get; set; }
        string SmtpPwd { get; set; }
        int SmtpPort { get; set; }
        string SmtpSenderName { get; set; }
        string SmtpSenderAddress { get; set; }

        /// <summary>
        /// Uses the global LockStatus enum, whose values run from NoLicense (1) to OkByOldLocker
        /// (6).
        /// </summary>
        LockStatus LockStatus { get; set; }
    }
}
