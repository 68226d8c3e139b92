/*
 * Enumerates license lock states with explicit values from 1 to 6, marked for data-contract
 * serialization and hidden from COM.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

[DataContract]
[ComVisible(false)]
public enum LockStatus
{
    [EnumMember]
    NoLicense = 1,
    [EnumMember]
    Ok = 2,
    [EnumMember]
    OtherActive = 3,
    [EnumMember]
    NeedsRegister = 4,
    [EnumMember]
    LicenseExpired = 5,
    [EnumMember]
    OkByOldLocker = 6
}
