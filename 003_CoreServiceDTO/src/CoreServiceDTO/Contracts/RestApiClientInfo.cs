/*
 * Implements the client-info contract as a plain settable class. Its data-annotation attributes
 * give validators and UIs display names and limits: the application name and version ids are
 * marked required, the cpu id and mac address are capped at 16 characters, and the vat id is
 * capped at 9.
 */
using System.ComponentModel.DataAnnotations;

namespace CoreServiceDTO.Contracts
{
    public class RestApiClientInfo : IClientInfoDTO
    {
        [Required]
        [Display(Name = "application Name Id")]
        public int AppNameId { get; set; }

        [Required]
        [Display(Name = "application Version Id")]
        public int AppVer { get; set; }

        [Display(Name = "client machine cpu id")]
        [StringLength(16)]
        public string CpuId { get; set; }

        [Display(Name = "client machine mac address")]
        [StringLength(16)]
        public string MacAddress { get; set; }

        [Display(Name = "license issuer id")]
        public int IssuerId { get; set; }

        [Display(Name = "client vat id")]
        [StringLength(9)]
        public string VatId { get; set; }

        public string Sn { get; set; }
        /// <summary>
        /// TrialEmail is an extra member that is not declared by IClientInfoDTO.
        /// </summary>
        public string TrialEmail { get; set; }
        public string TrialConfirmationCode { get; set; }
        public int TrialPeriod { get; set; }
        public string RequestTrialEmail { get; set; }
        public int DeactivationDaysThreshold { get; set; }

        public string SmtpServer { get; set; }
        public string SmtpUser { get; set; }
        public string SmtpPwd { get; set; }
        public int SmtpPort { get; set; }
        public string SmtpSenderName { get; set; }
        public string SmtpSenderAddress { get; set; }

        /// <summary>
        /// Range(1, 6) spans NoLicense (1) through OkByOldLocker (6), and the NoLicense default
        /// keeps a new instance inside that range.
        /// </summary>
        [Range(1, 6)]
        [Display(Name = "license status")]
        public LockStatus LockStatus { get; set; } = LockStatus.NoLicense;
    }
}
