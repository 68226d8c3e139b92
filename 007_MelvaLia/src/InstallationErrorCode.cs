/*
 * Numeric codes naming installation failures, from a JSON file error to an unspecified fallback.
 */
namespace MelvaLia
{
    public enum InstallationErrorCode
    {
        JsonFileError = 111,
        RootInstallationFolderNotFound = 333,
        CadDllNotFound = 444,
        NoCommandContainerAttribute = 555,
        UnspecifiedError = 999
    }
}
