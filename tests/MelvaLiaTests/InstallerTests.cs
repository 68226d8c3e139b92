/*
 * Covers the MelvaLia installer in five areas. It writes and removes the per-user registry entries
 * that make a CAD load a product DLL, and it runs an uninstall from the executable against a JSON
 * product list. It skips CADs that are not installed, builds the plugin folder with its manifests,
 * and reports an error when the installation JSON is missing. Each test creates its release keys
 * under HKEY_CURRENT_USER itself and deletes them in a finally block, so the installer only finds
 * what the test set up. NewFolder gives each test its own empty temp folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MelvaLia;
using Microsoft.Win32;
using Xunit;

namespace Tests.MelvaLiaTests
{
    public class InstallerTests
    {
        private static string NewFolder()
        {
            // The Guid in the name keeps repeated or parallel runs from sharing a folder.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "melvalia-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        [Fact]
        public void ZwcadInstallWritesTheProductKeyAndUninstallRemovesItWithTheListedFiles()
        {
            const string product = "MelvaLiaTestProduct";
            var release = @"Software\ZWSOFT\ZWCAD\2024";
            // The language subkey must exist beforehand, since the product's Applications entry is
            // written beneath it.
            Registry.CurrentUser.CreateSubKey(release + @"\en-US").Close();
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var installer = new Installer(folder, new ProductAssembly
            {
                Name = product,
                Information = new[] { new Information { Version = "2024", CadApp = "Zwcad", Path = "KtimaDGM.dll", CadCommand = "KTIMACHECK", LOADCTRLS = 2 } }
            });
            try
            {
                // Install writes four values. LOADER is the DLL path resolved against the folder
                // passed here, LOADCTRLS comes from the Information entry, MANAGED is 1 and
                // DESCRIPTION is the product name.
                installer.Install(folder);

                using (var key = Registry.CurrentUser.OpenSubKey(release + @"\en-US\Applications\" + product))
                {
                    Assert.Equal(Path.Combine(folder, "KtimaDGM.dll"), key.GetValue("LOADER"));
                    Assert.Equal(2, key.GetValue("LOADCTRLS"));
                    Assert.Equal(1, key.GetValue("MANAGED"));
                    Assert.Equal(product, key.GetValue("DESCRIPTION"));
                    // Commands holds the configured command plus a second one the installer adds,
                    // and Groups holds a single BT_CMDS value.
                    Assert.Equal(new[] { "KTIMACHECK", "KTIMAIMPORTSETTINGS" }, key.OpenSubKey("Commands").GetValueNames().OrderBy(n => n));
                    Assert.Equal("BT_CMDS", key.OpenSubKey("Groups").GetValue("BT_CMDS"));
                }

                var menuFolder = NewFolder();
                File.WriteAllText(Path.Combine(menuFolder, "icon.png"), "png");
                var cuix = Path.Combine(NewFolder(), product + ".cuix");
                File.WriteAllText(cuix, "menu");
                // Uninstall reads this list from application data, deletes each listed file or
                // folder, and then deletes the list itself.
                var list = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), product + ".txt");
                File.WriteAllLines(list, new[] { cuix, menuFolder });

                installer.Uninstall(product);

                Assert.Null(Registry.CurrentUser.OpenSubKey(release + @"\en-US\Applications\" + product));
                // A release whose Applications key lacks the product is skipped, not an error.
                Assert.True(new RegistryEditor(installer.Dlls[0]).DeleteRegistry());
                Assert.False(File.Exists(cuix));
                Assert.False(Directory.Exists(menuFolder));
                Assert.False(File.Exists(list));
            }
            finally
            {
                // Passing false means no exception is thrown if the tree is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(release, false);
            }
        }

        [Fact]
        public void UninstallRemovesEveryProductTheJsonLists()
        {
            var release = @"Software\ZWSOFT\ZWCAD\2023";
            var folder = NewFolder();
            // The executable runs from a MelvaLia subfolder with its dependencies copied beside
            // it. The JSON is written to the parent folder, and its Path values carry the
            // MelvaLia/ prefix.
            var exeFolder = Directory.CreateDirectory(Path.Combine(folder, "MelvaLia")).FullName;
            foreach (var file in new[] { "MelvaLia.exe", "Newtonsoft.Json.dll", "dnlib.dll", "TaldaLor.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(exeFolder, file));
            }
            File.WriteAllText(Path.Combine(folder, "installation_app_data.json"), @"{""ProductAssemblies"":[
                {""Name"":""MelvaLiaFirst"",""Information"":[{""Version"":""2023"",""CadApp"":""Zwcad"",""Path"":""MelvaLia/First.dll""}]},
                {""Name"":""MelvaLiaSecond"",""Information"":[{""Version"":""2023"",""CadApp"":""Zwcad"",""Path"":""MelvaLia/Second.dll""}]}]}");
            Registry.CurrentUser.CreateSubKey(release + @"\en-US\Applications\MelvaLiaFirst").Close();
            Registry.CurrentUser.CreateSubKey(release + @"\en-US\Applications\MelvaLiaSecond").Close();
            try
            {
                // The U argument starts an uninstall in a separate process. An exit code of 0 and
                // an empty Applications key show that both listed products were removed.
                using (var uninstall = System.Diagnostics.Process.Start("mono", $"\"{Path.Combine(exeFolder, "MelvaLia.exe")}\" U"))
                {
                    uninstall.WaitForExit();
                    Assert.Equal(0, uninstall.ExitCode);
                }

                using (var applications = Registry.CurrentUser.OpenSubKey(release + @"\en-US\Applications"))
                {
                    Assert.Empty(applications.GetSubKeyNames());
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(release, false);
            }
        }

        [Fact]
        public void ProgecadAndActcadEntriesAreSkippedWhereTheCadIsNotInstalled()
        {
            var folder = NewFolder();
            // These folders look like CAD installs, but neither CAD's registry key is present, so
            // the install must write no files anywhere under the folder.
            Directory.CreateDirectory(Path.Combine(folder, "ProgeCAD2024"));
            Directory.CreateDirectory(Path.Combine(folder, "ActCAD2024"));
            var installer = new Installer(folder, new ProductAssembly
            {
                Name = "Product",
                Information = new[] { new Information { Version = "2024", CadApp = "Progecad2024", Path = "Product.dll" }, new Information { Version = "2024", CadApp = "ActCAD2024Pro", Path = "Product.dll" } }
            });
            // These two assertions confirm the precondition that the registry holds no install of
            // either CAD.
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\PSOFT\progeCAD x64"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ActCAD"));

            installer.Install(folder);

            Assert.Empty(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void ProgecadAndActcadCopyThePluginTreeAndWriteBothManifests()
        {
            // dynamic binds the calls at run time, so one loop body serves both helper types.
            foreach (dynamic helper in new object[] { new ProgecadInstallationHelper(), new ActcadInstallationHelper() })
            {
                var source = NewFolder();
                Directory.CreateDirectory(Path.Combine(source, "Support"));
                File.WriteAllText(Path.Combine(source, "Product.dll"), "dll");
                File.WriteAllText(Path.Combine(source, "Support", "Product.cuix"), "menu");
                var mainFolder = NewFolder();

                // The order matters: the product subfolder goes inside the plugin folder created
                // first, and the DLL copy needs that subfolder to exist.
                string pluginFolder = helper.CreatePluginMainFolder(mainFolder);
                string subfolder = helper.CreatePluginSubfolder(pluginFolder, "Product");
                // The copy keeps the source tree, including its Support subfolder.
                helper.CopyDllsToPluginSubfolder(subfolder, source);
                // The main folder gets a manifest whose Components element is empty. The product
                // subfolder gets one whose ComponentEntry names the DLL as ModuleName.
                helper.CreateAndSaveEmptyXmlFile(mainFolder);
                helper.CreateAndSaveFullXmlFile(subfolder, "Product");

                Assert.Equal(Path.Combine(mainFolder, "ApplicationPlugins", "Product"), subfolder);
                Assert.Equal("dll", File.ReadAllText(Path.Combine(subfolder, "Product.dll")));
                Assert.Equal("menu", File.ReadAllText(Path.Combine(subfolder, "Support", "Product.cuix")));
                Assert.Empty(XDocument.Load(Path.Combine(mainFolder, "PackageContents.xml")).Root.Element("Components").Elements());
                var entry = XDocument.Load(Path.Combine(subfolder, "PackageContents.xml")).Root.Element("Components").Element("ComponentEntry");
                Assert.Equal("Product.dll", entry.Attribute("ModuleName").Value);
            }
        }

        [Fact]
        public void AMissingInstallationJsonGivesErrorCode111()
        {
            // A new empty folder holds no installation JSON.
            var provider = new InstallerDataProvider(NewFolder());

            var ex = Assert.Throws<AcadLoaderException>(() => provider.GetTransferObject());

            Assert.Equal(111, ex.ErrCode);
        }
    }
}
