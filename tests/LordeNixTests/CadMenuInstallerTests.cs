/*
 * Checks that CadMenuInstaller does four things. It copies a menu file and the files beside it
 * into a per-version menu folder under application data and into the CAD's first support path. It
 * records the paths it wrote in a text list named after the product, and it unloads then reloads
 * the partial menu on every install. The installer reaches the nested Gssoft types through the
 * type passed to its constructor: it reads system variables from the base type and makes menu
 * calls on the client type, which records them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LordeNix;
using Xunit;

namespace Tests.LordeNixTests
{
    public class CadMenuInstallerTests
    {
        [Fact]
        public void InstallMenusCopiesMenuAndIconsRecordsPathsOnceAndReloadsThePartialMenu()
        {
            var product = "LordeNixTest" + Guid.NewGuid().ToString("N");
            var setup = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), product, "setup")).FullName;
            var support = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), product, "support")).FullName;
            var cui = Path.Combine(setup, product + ".cuix");
            File.WriteAllText(cui, "menu v1");
            File.WriteAllText(Path.Combine(setup, "icon.png"), "icon v1");
            File.WriteAllText(Path.Combine(setup, "extra.lin"), "lines");
            File.WriteAllText(Path.Combine(support, product + ".cuix"), "old menu");
            // The menu folder below shows that only the leading 24.1 of this version string is
            // kept.
            Gssoft.CadClientBase.Variables["ACADVER"] = "24.1s (LMS Tech)";
            // ACADPREFIX is a semicolon-separated list, and the support copies go to its first
            // entry.
            Gssoft.CadClientBase.Variables["ACADPREFIX"] = support + ";/elsewhere";
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var menuFolder = Path.Combine(appData, product, "Gstarcad", "24.1");
            Directory.CreateDirectory(menuFolder);
            // This older menu in the version folder is expected to be removed by the install.
            File.WriteAllText(Path.Combine(menuFolder, "old.cuix"), "old");
            var installer = new CadMenuInstaller(typeof(Gssoft.CadClient), product, new FileInfo(cui), new List<FileInfo> { new FileInfo(Path.Combine(setup, "extra.lin")) }, "Gstarcad");

            using (var closer = new DialogCloser())
            {
                // Installing twice, with the menu changed in between, checks that the copies are
                // overwritten and that the path list does not grow.
                installer.InstallMenus();
                File.WriteAllText(cui, "menu v2");
                installer.InstallMenus();
                installer.InstallFilesToSupport();
                // Only the two success messages: no copy failed.
                Assert.Equal(new[] { "MessageBoxForm", "MessageBoxForm" }, closer.Closed);
            }

            var menuPath = Path.Combine(menuFolder, product + ".cuix");
            Assert.False(File.Exists(Path.Combine(menuFolder, "old.cuix")));
            Assert.Equal("menu v2", File.ReadAllText(menuPath));
            Assert.Equal("menu v2", File.ReadAllText(Path.Combine(support, product + ".cuix")));
            Assert.Equal("icon v1", File.ReadAllText(Path.Combine(menuFolder, "icon.png")));
            Assert.Equal("icon v1", File.ReadAllText(Path.Combine(support, "icon.png")));
            Assert.Equal("lines", File.ReadAllText(Path.Combine(support, "extra.lin")));
            // Each path appears once despite two installs: first the version folder, then the
            // support copy of the menu.
            Assert.Equal(new[] { menuFolder, Path.Combine(support, product + ".cuix") }, File.ReadAllLines(Path.Combine(appData, product + ".txt")));
            // Each install unloads the menu path before loading it again, giving two unload and
            // load pairs.
            Assert.Equal(new[] { "unload " + menuPath, "load " + menuPath, "unload " + menuPath, "load " + menuPath }, Gssoft.CadClient.Calls.Where(c => c.EndsWith(menuPath)));
        }
    }

    namespace Gssoft
    {
        /// <summary>
        /// Plays the CAD's part: its system variables on the base type, the partial menu calls on
        /// the client type, as CadMenuInstaller finds them by reflection.
        /// </summary>
        public class CadClientBase
        {
            /// <summary>
            /// Tests fill this table. The indexer throws KeyNotFoundException for any name that was
            /// not set.
            /// </summary>
            public static Dictionary<string, string> Variables = new Dictionary<string, string>();

            public static object GetSystemVariable(string name) => Variables[name];
        }

        public class CadClient : CadClientBase
        {
            /// <summary>
            /// The list is static and never cleared, so the assertion filters it by the menu path.
            /// </summary>
            public static List<string> Calls = new List<string>();

            public static void LoadPartialMenu(string path) => Calls.Add("load " + path);

            public static void UnloadPartialMenu(string path) => Calls.Add("unload " + path);
        }
    }
}
