/*
 * Installs a product into ActCAD by finding the ActCAD folder through the current user's registry,
 * copying the product's files into an ApplicationPlugins subfolder and writing PackageContents.xml
 * manifests. InstallToActCAD runs the sequence. GetMainFolderPath first resolves the target folder
 * from the HELPPREFIX value under the matching edition key, and nothing is written unless that
 * folder exists. The plugin folders are then created and the whole installation tree is mirrored
 * into the product subfolder. Last, an empty manifest goes to the main folder and a full one to
 * the product subfolder. Every registry access goes through one HKEY_CURRENT_USER handle held in a
 * static field.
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
    internal class ActcadInstallationHelper
    {

        private static readonly RegistryKey _regCurrentUser = Registry.CurrentUser;

        /// <summary>
        /// Registry path under HKEY_CURRENT_USER whose direct subkey names are compared with the
        /// edition strings below.
        /// </summary>
        private static readonly string _actRegistryRoot = @"SOFTWARE\ActCAD";

        /// <summary>
        /// Matched exactly against subkey names with case-sensitive Equals, and CadProgram picks
        /// which one is used; for example, ActCAD2023Pro maps to the 2023 Professional x64 key.
        /// </summary>
        private static readonly string _actCADVersion2023Pro = "ActCAD 2023 Professional x64";
        private static readonly string _actCADVersion2023Standard = "ActCAD 2023 Standard x64";
        private static readonly string _actCADVersion2024Pro = "ActCAD 2024 Professional x64";
        private static readonly string _actCADVersion2024Standard = "ActCAD 2024 Standard x64";

        public void InstallToActCAD(string ProductName, string installationFolder, DllInformation dllInfo)
        {

            // A null result (no HELPPREFIX value) makes Directory.Exists return false, so nothing
            // is installed and no error is raised.
            var applicationMainFolder = GetMainFolderPath(dllInfo);

            if (Directory.Exists(applicationMainFolder))
            {
                var applicationPluginFolder = CreatePluginMainFolder(applicationMainFolder);

                var applicationPluginSubfolder = CreatePluginSubfolder(applicationPluginFolder, ProductName);

                CopyDllsToPluginSubfolder(applicationPluginSubfolder, installationFolder);

                CreateAndSaveEmptyXmlFile(applicationMainFolder);
                // Written after the copy, so it replaces any PackageContents.xml that the copy
                // placed at the subfolder's top level.
                CreateAndSaveFullXmlFile(applicationPluginSubfolder, ProductName);

            }
        }


        /// <summary>
        /// Builds an ApplicationPackage with an empty Components element and saves it as the main
        /// folder's PackageContents.xml, replacing any existing file.
        /// </summary>
        public void CreateAndSaveEmptyXmlFile(string applicationMainFolder)
        {
            var xmlDoc = new XDocument(
                            new XElement("ApplicationPackage",
                                new XElement("Components")
                                )
                            );

            SaveXmlToFolder(xmlDoc, applicationMainFolder);
        }

        /// <summary>
        /// Registers one component whose AppName is the product name and whose ModuleName is the
        /// product name plus .dll; for example, Foo gives Foo.dll.
        /// </summary>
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
        /// Returns the main folder's ApplicationPlugins path, creating the folder only when it is
        /// missing, so repeated installs reuse it.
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
            // CreateDirectory does nothing if the folder already exists, so a reinstall keeps
            // older files there and overwrites only those copied again.
            Directory.CreateDirectory(applicationPluginSubfolder);

            return applicationPluginSubfolder;
        }

        /// <summary>
        /// Mirrors the whole installation tree, creating directories first so every target exists
        /// before any file is copied. The source prefix is swapped by string replacement; for
        /// example, source S with S\lib\a.dll gives &lt;subfolder&gt;\lib\a.dll.
        /// </summary>
        public void CopyDllsToPluginSubfolder(string applicationPluginSubfolder, string installationFolder)
        {
            var sourceDirectory = installationFolder;

            foreach (string dirPath in Directory.GetDirectories(sourceDirectory, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(dirPath.Replace(sourceDirectory, applicationPluginSubfolder));

            // Overwrite is true, so re-running an install replaces files of the same name instead
            // of throwing IOException.
            foreach (string newPath in Directory.GetFiles(sourceDirectory, "*.*", SearchOption.AllDirectories)) File.Copy(newPath, newPath.Replace(sourceDirectory, applicationPluginSubfolder), true);
        }

        public void SaveXmlToFolder(XDocument xml, string destinationFolder)
        {
            xml.Save(Path.Combine(destinationFolder, "PackageContents.xml"));
        }

        /// <summary>
        /// Looks up the Profiles\Default\Config key of the matching edition and returns the parent
        /// of its HELPPREFIX folder. For example, HELPPREFIX &lt;root&gt;\Help gives
        /// &lt;root&gt;\Help\..\, which resolves to &lt;root&gt;.
        /// </summary>
        public string GetMainFolderPath(DllInformation dllInfo)
        {
            string subKey = "";

            if (dllInfo.IsActCAD())
            {
                if (dllInfo.CadProgram.ToUpper() == "ActCAD2023Pro".ToUpper())
                {
                    // Count guards First against a missing edition key. First still throws
                    // InvalidOperationException when the edition key exists but has no subkeys,
                    // since GetActCADSubfolderKeys then yields nothing.
                    if (GetActCADReleaseKeys(_actCADVersion2023Pro).Count() > 0)
                    {
                        subKey = GetActCADReleaseKeys(_actCADVersion2023Pro).SelectMany(r => GetActCADSubfolderKeys(r)).First();
                    }
                }
                else if (dllInfo.CadProgram.ToUpper() == "ActCAD2023Standard".ToUpper())
                {
                    if (GetActCADReleaseKeys(_actCADVersion2023Standard).Count() > 0)
                    {
                        subKey = GetActCADReleaseKeys(_actCADVersion2023Standard).SelectMany(r => GetActCADSubfolderKeys(r)).First();
                    }
                }
                else if (dllInfo.CadProgram.ToUpper() == "ActCAD2024Pro".ToUpper())
                {
                    if (GetActCADReleaseKeys(_actCADVersion2024Pro).Count() > 0)
                    {
                        subKey = GetActCADReleaseKeys(_actCADVersion2024Pro).SelectMany(r => GetActCADSubfolderKeys(r)).First();
                    }
                }
                else if (dllInfo.CadProgram.ToUpper() == "ActCAD2024Standard".ToUpper())
                {
                    if (GetActCADReleaseKeys(_actCADVersion2024Standard).Count() > 0)
                    {
                        subKey = GetActCADReleaseKeys(_actCADVersion2024Standard).SelectMany(r => GetActCADSubfolderKeys(r)).First();
                    }
                }

            }

            if (subKey != null)
            {
                // CreateSubKey opens the key or creates it when absent, so a missing Config key
                // yields an empty key whose HELPPREFIX lookup returns null.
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

        private static IEnumerable<string> GetActCADReleaseKeys()
        {
            // No release keys when the ActCAD root is missing.
            var subKeys = _regCurrentUser.OpenSubKey(_actRegistryRoot)?.GetSubKeyNames() ?? new string[0];
            return subKeys.Where(key => Regex.Match(key, @"^^R\d\d{1}$").Success);
        }

        /// <summary>
        /// Yields the edition name when a subkey of exactly that name sits directly under the
        /// ActCAD root; if the root is absent, the ?? fallback gives an empty sequence.
        /// </summary>
        private static IEnumerable<string> GetActCADReleaseKeys(string actCADVersion)
        {
            var subKeys = _regCurrentUser.OpenSubKey(_actRegistryRoot)?.GetSubKeyNames() ?? new string[0];
            return subKeys.Where(x => x.Equals(actCADVersion));
        }

        /// <summary>
        /// Yields the release's Profiles\Default\Config path once per subkey found under the
        /// release key, so a release key without subkeys yields nothing.
        /// </summary>
        private static IEnumerable<string> GetActCADSubfolderKeys(string releaseKey)
        {
            var releaseKeySubKey = Path.Combine(_actRegistryRoot, releaseKey);

            var subKeys = _regCurrentUser.OpenSubKey(releaseKeySubKey).GetSubKeyNames();

            return subKeys.Select(key => Path.Combine(_actRegistryRoot, releaseKey, "Profiles", "Default", "Config"));
        }
    }
}
