/*
 * Supplies an installation folder path and a DataTransferObject to installer code.
 */
namespace MelvaLia
{
    public interface IInstallerDataProvider
    {
        string GetInstallationFolder();

        DataTransferObject GetTransferObject();
    }
}
