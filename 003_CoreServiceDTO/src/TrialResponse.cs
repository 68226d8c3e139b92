/*
 * Carries the result of a trial check: the status, the days left and the request email, all
 * serialized as data members.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using CoreServiceDTO.ErrorDTO;

[DataContract]
[ComVisible(false)]
public class TrialResponse
{
    /// <summary>
    /// Defaults to NoTrial with zero days left.
    /// </summary>
    public TrialResponse() : this(TrialLicenseStatus.NoTrial, 0, "") { }

    public TrialResponse(TrialLicenseStatus trialStatus, int daysLeft, string requestEmail)
    {
        TrialStatus = trialStatus;
        DaysLeft = daysLeft;
        // A null email becomes String.Empty, so the property is not null right after construction.
        TrialRequestEmail = requestEmail ?? String.Empty;
    }

    [DataMember]
    public TrialLicenseStatus TrialStatus { get; set; }

    [DataMember]
    public int DaysLeft { get; set; }

    [DataMember]
    public string TrialRequestEmail { get; set; }


    /// <summary>
    /// Lacks DataMember, so data-contract serialization leaves this error out.
    /// </summary>
    public ServiceErrorsContainer LockerOperationError { get; set; }
}
