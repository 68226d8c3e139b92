/*
 * Supplies the installation folder and the product data read from installation_app_data.json
 * inside it, turning each failure into an AcadLoaderException error code.
 */
using Newtonsoft.Json;
using System.IO;

namespace MelvaLia
{
    internal class InstallerDataProvider : IInstallerDataProvider
    {
        private readonly string _installationFolder;
        public InstallerDataProvider(string installationFolder)
        {
            _installationFolder = installationFolder;
        }

        public string GetInstallationFolder()
        {
            if (Directory.Exists(_installationFolder))
            {
                return _installationFolder;
            }

            throw new AcadLoaderException(InstallationErrorCode.RootInstallationFolderNotFound);
        }

        public DataTransferObject GetTransferObject()
        {
            string json;

            // Any read or parse failure, such as a missing file or malformed JSON, becomes
            // JsonFileError, and the original exception is dropped.
            try
            {
                json = File.ReadAllText(Path.Combine(_installationFolder, @"installation_app_data.json"));
                return JsonConvert.DeserializeObject<DataTransferObject>(json);
            }
            catch
            {
                throw new AcadLoaderException(InstallationErrorCode.JsonFileError);
            }
        }
    }
}
