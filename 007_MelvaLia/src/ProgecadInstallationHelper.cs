/*
 * Installs a product into progeCAD by finding the progeCAD folder through HKEY_CURRENT_USER,
 * copying the installation tree into ApplicationPlugins\<product> and writing PackageContents.xml
 * manifests. InstallToProgeCAD runs the steps in order. GetMainFolderPath picks the release key
 * whose R-number matches the requested year, takes its progeCAD-PRO:ENG profile config and reads
 * HELPPREFIX from it. If no folder results, nothing is created or copied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace MelvaLia
{
    internal class ProgecadInstallationHelper
    {

        private static readonly RegistryKey _regCurrentUser = Registry.CurrentUser;

        /// <summary>
        /// Subkeys named R plus two digits under this path are treated as releases.
        /// </summary>
        private static readonly string _progecadRegistryRoot = @"Software\PSOFT\progeCAD x64";
        /// <summary>
        /// Compared against release key numbers; for example, key R24 parses to 24.0 and matches
        /// the 2024 entry.
        /// </summary>
        private static readonly Version _progeCADVersion2025 = new Version("25.0");
        private static readonly Version _progeCADVersion2024 = new Version("24.0");
        private static readonly Version _progeCADVersion2022 = new Version("22.0");
        private static readonly Version _progeCADVersion2020 = new Version("20.0");

        public void InstallToProgeCAD(string ProductName, string installationFolder, DllInformation dllInfo)
        {
            // Null when no release or profile key matches or HELPPREFIX is absent;
            // Directory.Exists(null) is false, so the install is then skipped without error.
            var applicationMainFolder = GetMainFolderPath(dllInfo);

            if (Directory.Exists(applicationMainFolder))
            {
                var applicationPluginFolder = CreatePluginMainFolder(applicationMainFolder);

                var applicationPluginSubfolder = CreatePluginSubfolder(applicationPluginFolder, ProductName);

                // Copies the whole tree of the folder that Installer passed, overwriting
                // same-named files.
                CopyDllsToPluginSubfolder(applicationPluginSubfolder, installationFolder);

                // The main folder gets a manifest with an empty Components list, replacing any
                // existing one, while the product subfolder gets the entry naming <product>.dll.
                CreateAndSaveEmptyXmlFile(applicationMainFolder);
                CreateAndSaveFullXmlFile(applicationPluginSubfolder, ProductName);
            }

        }


        public void CreateAndSaveEmptyXmlFile(string applicationMainFolder)
        {
            var xmlDoc = new XDocument(
                            new XElement("ApplicationPackage",
                                new XElement("Components")
                                )
                            );

            SaveXmlToFolder(xmlDoc, applicationMainFolder);
        }

        public void CreateAndSaveFullXmlFile(string applicationPluginSubfolder, string ProductName)
        {
            var xmlDoc = new XDocument(
                            new XElement("ApplicationPackage",
                                new XElement("Components",
                                    new XElement("ComponentEntry", new XAttribute("AppName", ProductName),
                                                                    new XAttribute("ModuleName", ProductName + ".dll"))
                                    )
                            )
                        );
            
            SaveXmlToFolder(xmlDoc, applicationPluginSubfolder);

        }

        /// <summary>
        /// Reuses ApplicationPlugins when present, so several products can share it.
        /// </summary>
        public string CreatePluginMainFolder(string applicationMainFolder)
        {
            var applicationPluginFolder = Path.Combine(applicationMainFolder, "ApplicationPlugins");

            if (!Directory.Exists(applicationPluginFolder))
            {
                Directory.CreateDirectory(applicationPluginFolder);
            }

            return applicationPluginFolder;
        }

        public string CreatePluginSubfolder(string applicationPluginFolder, string ProductName)
        {
            var applicationPluginSubfolder = Path.Combine(applicationPluginFolder, ProductName);
            // No-op when the folder exists; files left from an earlier install remain unless
            // copied over.
            Directory.CreateDirectory(applicationPluginSubfolder);

            return applicationPluginSubfolder;
        }

        /// <summary>
        /// Recreates every source subdirectory under the target before copying every file,
        /// replacing the source prefix in each path; for example, &lt;src&gt;\x\y.dll becomes
        /// &lt;target&gt;\x\y.dll.
        /// </summary>
        public void CopyDllsToPluginSubfolder(string applicationPluginSubfolder, string installationFolder)
        {
            var sourceDirectory = installationFolder;

            foreach (string dirPath in Directory.GetDirectories(sourceDirectory, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(dirPath.Replace(sourceDirectory, applicationPluginSubfolder));

            // Overwrite set to true keeps a reinstall from failing on existing files.
            foreach (string newPath in Directory.GetFiles(sourceDirectory, "*.*", SearchOption.AllDirectories)) File.Copy(newPath, newPath.Replace(sourceDirectory, applicationPluginSubfolder), true);
        }

        public void SaveXmlToFolder(XDocument xml, string destinationFolder)
        {
            xml.Save(Path.Combine(destinationFolder, "PackageContents.xml"));
        }
        /// <summary>
        /// Returns the parent of the HELPPREFIX folder as &lt;prefix&gt;\..\, or null when no key
        /// or value is found.
        /// </summary>
        public string GetMainFolderPath(DllInformation dllInfo)
        {
            string subKey = "";

            if (dllInfo.IsProgeCad())
            {
                if (dllInfo.CadProgram.ToUpper() == "Progecad2025".ToUpper())
                {
                    // FirstOrDefault yields null when no release or ENG profile matches, and the
                    // null check below then returns null.
                    subKey = GetProgeCADReleaseKeys(_progeCADVersion2025).SelectMany(r => GetProgeCADSubfolderKeys(r)).FirstOrDefault();
                }
                else if(dllInfo.CadProgram.ToUpper() == "Progecad2024".ToUpper())
                {
                    subKey = GetProgeCADReleaseKeys(_progeCADVersion2024).SelectMany(r => GetProgeCADSubfolderKeys(r)).FirstOrDefault();
                }
                else if(dllInfo.CadProgram.ToUpper() == "Progecad2022".ToUpper())
                {
                    subKey = GetProgeCADReleaseKeys(_progeCADVersion2022).SelectMany(r => GetProgeCADSubfolderKeys(r)).FirstOrDefault();
                }
                else if(dllInfo.CadProgram.ToUpper() == "Progecad2020".ToUpper())
                {
                    subKey = GetProgeCADReleaseKeys(_progeCADVersion2020).SelectMany(r => GetProgeCADSubfolderKeys(r)).FirstOrDefault();
                }
            }

            if (subKey != null)
            {
                // CreateSubKey opens or creates the key; a newly created key has no HELPPREFIX,
                // which gives null.
                using var key = _regCurrentUser.CreateSubKey(subKey);
                if (key.GetValue("HELPPREFIX") != null)
                {
                    return Path.Combine(key.GetValue("HELPPREFIX").ToString(), @"..\");
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        private static IEnumerable<string> GetProgeCADReleaseKeys()
        {
            // No release keys when progeCAD is not installed.
            var subKeys = _regCurrentUser.OpenSubKey(_progecadRegistryRoot)?.GetSubKeyNames() ?? new string[0];
            // Keeps names made of R followed by exactly two digits, such as R24, but not R1 or
            // R240.
            return subKeys.Where(key => Regex.Match(key, @"^^R\d\d{1}$").Success);
        }

        private static IEnumerable<string> GetProgeCADReleaseKeys(Version progeCADVersion)
        {
            var subKeys = GetProgeCADReleaseKeys();

            // Turns each key into a version by dropping the leading R and appending .0; for
            // example, R22 gives 22.0. The substring length comes from the first key, which works
            // because every kept key is three characters long.
            return subKeys.Where(key => new Version(key.Substring(1, subKeys.First().Length - 1) + ".0") == progeCADVersion);
        }

        private static IEnumerable<string> GetProgeCADSubfolderKeys(string releaseKey)
        {
            var releaseKeySubKey = Path.Combine(_progecadRegistryRoot, releaseKey);

            var subKeys = _regCurrentUser.OpenSubKey(releaseKeySubKey).GetSubKeyNames();

            // Only profile subkeys named exactly progeCAD-PRO:ENG qualify, and each yields
            // root\release\profile\Profiles\Default\Config.
            return subKeys.Where(key => Regex.Match(key, @"^progeCAD-PRO:ENG{1}$").Success)
                .Select(key => Path.Combine(_progecadRegistryRoot, releaseKey, key, "Profiles", "Default", "Config"));
        }
    }
}
