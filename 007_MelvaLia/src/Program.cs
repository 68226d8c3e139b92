using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace MelvaLia
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length == 0 || args[0] == "I")
            {
               AppInstall();
            }

            else if (args[0] == "U")
            {
                AppUninstall();
            }
        }

        private static void AppInstall()
        {
            try
            {
                // For example, an executable at <root>\setup\app.exe gives <root>.
                var installationFolder = Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName;

                var installers = GetCadInstallers(new InstallerDataProvider(installationFolder));

                foreach (var installer in installers)
                {
                    installer.Install(installationFolder);
                }

                // First re-runs the lazy Select and builds a new Installer for the first product.
                // With no products or entries it throws InvalidOperationException, which is
                // outside this catch.
                var cadCommand = installers.First().Dlls.First().CadCommand;
                MessageBox.Show($"Η εγκατάσταση ολοκληρώθηκε επιτυχώς. Ανοίξτε το CAD και πληκτρολογήστε {cadCommand} για να φορτωθεί το αντίστοιχο μενού");
            }
            catch (AcadLoaderException ex)
            {
                // Shows the numeric InstallationErrorCode value.
                MessageBox.Show("Παρουσιάστηκε πρόβλημα εγκατάστασης. Κωδικός σφάλματος: " + ex.ErrCode);
            }
        }

        private static void AppUninstall()
        {
            // Every product the JSON lists is uninstalled.
            foreach (var deleteInstaller in GetCadInstallers(new InstallerDataProvider(Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName)))
            {
                deleteInstaller.Uninstall(deleteInstaller.ProductName);
            }
        }

        private static IEnumerable<Installer> GetCadInstallers(IInstallerDataProvider provider)
        {
            // Checked before the JSON is read, so a missing folder is reported as
            // RootInstallationFolderNotFound rather than JsonFileError.
            var folder = provider.GetInstallationFolder();

            return provider.GetTransferObject().ProductAssemblies.Select(p => new Installer(folder, p));
        }
    }
}
