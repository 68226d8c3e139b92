/*
 * Enumerates trial states numbered 1 to 5, serialized through data contracts and hidden from COM.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

[DataContract]
[ComVisible(false)]
public enum TrialLicenseStatus
{
    [EnumMember]
    NoTrial = 1,
    [EnumMember]
    TrialOngoing = 2,
    [EnumMember]
    TrialUnconfirmed = 3,
    [EnumMember]
    TrialExpired = 4,
    [EnumMember]
    LicenseExists = 5
}
