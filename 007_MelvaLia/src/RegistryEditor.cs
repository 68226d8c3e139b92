/*
 * Registers and unregisters a managed CAD plug-in under HKEY_CURRENT_USER for each installed
 * release of the CAD program the DLL targets. SetupRegistry gets per-product key paths from
 * GetReleaseSubKeys, which picks a CAD family through the IDllInformation checks.
 * CreatePluginRegistries then writes load values, the command list and a group entry into each of
 * those paths. DeleteRegistry instead walks the parent Applications keys from
 * GetReleaseApplicationsKeys and removes the product subtree from each one. Both methods return
 * false when the DLL reports no registry support. Command names are read from the installed DLL on
 * first use and cached in the instance.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MelvaLia
{
    /// <summary>
    /// Holds one IDllInformation for its whole lifetime, and every key path it builds is relative
    /// to HKEY_CURRENT_USER.
    /// </summary>
    internal class RegistryEditor
    {
        private readonly IDllInformation _dllInfo;

        /// <summary>
        /// Extracts command names from the DLL at DllInstallationPath on first read and caches
        /// them; if the extractor yields none, the list stays empty and the next read extracts
        /// again.
        /// </summary>
        internal List<string> Commands
        {
            get
            {
                if (_commandsNames.Count == 0)
                {
                    _commandsNames = CadCommandExtractor.GetCommands(_dllInfo.DllInstallationPath).ToList();
                }
                return _commandsNames;
            }
        }

        /// <summary>
        /// Vendor key roots relative to HKEY_CURRENT_USER; ZWCAD has two roots, and both are
        /// searched.
        /// </summary>
        private static readonly string _acadRegistryRoot = @"Software\Autodesk\AutoCAD";
        private static readonly string _zwcadRegistryRoot = @"Software\ZWSOFT\ZWCAD";
        private static readonly string _zwcadMRegistryRoot = @"Software\ZWSOFT\ZWCADM";
        private static readonly string _progecadRegistryRoot = @"Software\PSOFT\progeCAD x64";
        private static readonly string _gstarcadRegistryRoot = @"Software\Gstarsoft\GstarCAD";
        private List<string> _commandsNames = new List<string>();
        /// <summary>
        /// AutoCAD family bounds: releases up to R18.2 belong to the 2012 family, releases above
        /// R18.2 and below R25.0 to the 2013 family, and R25.0 onward to the 2025 family.
        /// </summary>
        private static readonly Version _acadVersion2012 = new Version("18.2");
        private static readonly Version _acadVersion2025 = new Version("25.0");
        /// <summary>
        /// Shared static handle that every OpenSubKey and CreateSubKey call in this class resolves
        /// against.
        /// </summary>
        private static readonly RegistryKey _regCurrentUser = Registry.CurrentUser;

        public RegistryEditor(IDllInformation dllInfo)
        {
            _dllInfo = dllInfo;
        }

        /// <summary>
        /// Returns true once every target path has been written, including when no release is found
        /// and nothing is written; any exception is shown in a message box and yields false,
        /// possibly after some paths were already written.
        /// </summary>
        public bool SetupRegistry()
        {
            if (!_dllInfo.SupportsRegistryEditor()) return false;
            try
            {
                // The returned sequence is lazy, so part of the registry reading happens inside
                // the loop and still falls under this try.
                var releaseSubKeys = GetReleaseSubKeys();
                foreach (var path in releaseSubKeys)
                {
                    CreatePluginRegistries(path);
                }

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes the product subtree from each Applications key of the matching releases;
        /// CadProgram equal to "Progecad" (exact case) reports success without touching the
        /// registry, and any exception yields false with no message.
        /// </summary>
        public bool DeleteRegistry()
        {
            if (!_dllInfo.SupportsRegistryEditor()) return false;
            if (_dllInfo.CadProgram == "Progecad")
            {
                return true;
            }

            try
            {
                var applications = GetReleaseApplicationsKeys();

                foreach (var app in applications)
                {
                    // The key is opened writable because DeleteSubKeyTree needs write access; an
                    // Applications key that does not exist comes back null and is passed over by
                    // the null-conditional call.
                    using (var regApp = Registry.CurrentUser.OpenSubKey(app, true))
                    {
                        // A release without the product subkey is skipped.
                        regApp?.DeleteSubKeyTree(_dllInfo.ProductName, false);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps subkeys shaped as R, two digits, a dot and one digit, such as R24.3;
        /// GetSubKeyNames returns an array, so disposing rootKey does not affect the lazy filter.
        /// </summary>
        private static IEnumerable<string> GetAcadReleaseKeys()
        {
            using var rootKey = _regCurrentUser.OpenSubKey(_acadRegistryRoot);
            var subKeys = rootKey.GetSubKeyNames();
            return subKeys.Where(key => Regex.Match(key, @"^R\d\d\.\d{1}$").Success);
        }

        /// <summary>
        /// Drops the leading R and compares the rest as a Version: R18.2 gives 18.2 ≤ 18.2 and is
        /// kept, while R19.0 is dropped.
        /// </summary>
        private static IEnumerable<string> GetAcadReleaseKeys_2012()
        {
            return GetAcadReleaseKeys().Where(key => new Version(key.Substring(1, key.Length - 1)) <= _acadVersion2012);
        }

        /// <summary>
        /// Example: R24.3 gives 24.3, which is above 18.2 and below 25.0, so it is kept; R25.0
        /// falls outside and belongs to the 2025 family.
        /// </summary>
        private static IEnumerable<string> GetAcadReleaseKeys_2013()
        {
            return GetAcadReleaseKeys().Where(key => new Version(key.Substring(1, key.Length - 1)) > _acadVersion2012
                                                  && new Version(key.Substring(1, key.Length - 1)) < _acadVersion2025);
        }

        /// <summary>
        /// Any release from R25.0 upward, for example R25.1.
        /// </summary>
        private static IEnumerable<string> GetAcadReleaseKeys_2025()
        {
            return GetAcadReleaseKeys().Where(key => new Version(key.Substring(1, key.Length - 1)) >= _acadVersion2025);
        }

        /// <summary>
        /// Builds one product key path per language subkey matching ACAD-, four characters, a colon
        /// and three digits, e.g.
        /// Software\Autodesk\AutoCAD\R24.3\ACAD-ABCD:123\Applications\ProductName; Path.Combine
        /// joins the parts with backslashes, the separator registry paths use.
        /// </summary>
        private IEnumerable<string> GetAcadReleaseSubKeysPaths(string releaseKey)
        {
            string releaseKeyPath = Path.Combine(_acadRegistryRoot, releaseKey);
            var languageKeys = _regCurrentUser.OpenSubKey(releaseKeyPath).GetSubKeyNames()
                .Where(key => Regex.Match(key, @"^ACAD-....:\d\d\d{1}$").Success);
            return languageKeys.Select(key => Path.Combine(_acadRegistryRoot, releaseKey, key, "Applications", _dllInfo.ProductName));
        }

        /// <summary>
        /// Uses the same language filter but stops at Applications, the parent key that
        /// DeleteRegistry clears the product subtree from.
        /// </summary>
        private IEnumerable<string> GetAcadApplicationsSubKeysPath(string releaseKey)
        {
            string releaseKeyPath = Path.Combine(_acadRegistryRoot, releaseKey);
            var languageKeys = _regCurrentUser.OpenSubKey(releaseKeyPath).GetSubKeyNames()
                .Where(key => Regex.Match(key, @"^ACAD-....:\d\d\d{1}$").Success);
            return languageKeys.Select(key => Path.Combine(_acadRegistryRoot, releaseKey, key, "Applications"));
        }

        /// <summary>
        /// Keeps subkeys that parse as whole numbers of at least 2019: 2020 is kept, while 2018 and
        /// non-numeric names such as R2021 are dropped.
        /// </summary>
        private IEnumerable<string> GetZwcadReleaseKeys(string zwcadRegistryRoot)
        {
            using var rootKey = _regCurrentUser.OpenSubKey(zwcadRegistryRoot);
            var subKeys = rootKey.GetSubKeyNames();
            return subKeys.Where(key =>
            {
                bool result = int.TryParse(key, out int firstNum);
                return result && firstNum >= 2019;
            });
        }

        /// <summary>
        /// Takes every language subkey of the release without filtering; the root is a parameter so
        /// the same code serves both ZWCAD and ZWCADM.
        /// </summary>
        private IEnumerable<string> GetZwcadReleaseSubKeys(string releaseKey, string zwcadRegistryRoot)
        {
            string releaseKeyPath = Path.Combine(zwcadRegistryRoot, releaseKey);
            var languageKeys = _regCurrentUser.OpenSubKey(releaseKeyPath).GetSubKeyNames();
            return languageKeys.Select(key => Path.Combine(zwcadRegistryRoot, releaseKey, key, "Applications", _dllInfo.ProductName));
        }
        /// <summary>
        /// Yields the Applications parent keys for the same releases, for deletion.
        /// </summary>
        private IEnumerable<string> GetZwcadApplicationsReleaseSubKey(string releaseKey, string zwcadRegistryRoot)
        {
            string releaseKeyPath = Path.Combine(zwcadRegistryRoot, releaseKey);
            var languageKeys = _regCurrentUser.OpenSubKey(releaseKeyPath).GetSubKeyNames();
            return languageKeys.Select(key => Path.Combine(zwcadRegistryRoot, releaseKey, key, "Applications"));
        }
        /// <summary>
        /// Keeps release keys made of R followed by exactly two digits, such as R23.
        /// </summary>
        private static IEnumerable<string> GetGstarcadReleaseKeys()
        {
            using var rootKey = _regCurrentUser.OpenSubKey(_gstarcadRegistryRoot);
            var subKeys = rootKey.GetSubKeyNames();
            return subKeys.Where(key => Regex.Match(key, @"^^R\d\d{1}$").Success);
        }

        /// <summary>
        /// Only the en-WW language subkey is used, so a release without it contributes no path.
        /// </summary>
        private IEnumerable<string> GetGstarcadApplicationsSubKeysPath(string releaseKey)
        {
            string releaseKeyPath = Path.Combine(_gstarcadRegistryRoot, releaseKey);
            var languageKeys = _regCurrentUser.OpenSubKey(releaseKeyPath).GetSubKeyNames().Where(key => key == "en-WW");
            return languageKeys.Select(key => Path.Combine(_gstarcadRegistryRoot, releaseKey, key, "Applications"));
        }

        /// <summary>
        /// Uses the same en-WW filter as the method above and appends the product name for setup.
        /// </summary>
        private IEnumerable<string> GetGstarcadReleaseSubKeysPaths(string releaseKey)
        {
            string releaseKeyPath = Path.Combine(_gstarcadRegistryRoot, releaseKey);
            var languageKeys = _regCurrentUser.OpenSubKey(releaseKeyPath).GetSubKeyNames().Where(key => key == "en-WW");
            return languageKeys.Select(key => Path.Combine(_gstarcadRegistryRoot, releaseKey, key, "Applications", _dllInfo.ProductName));
        }

        /// <summary>
        /// Matches the same R-plus-two-digits pattern as the GstarCAD release keys, under the
        /// progeCAD root.
        /// </summary>
        private static IEnumerable<string> GetProgeCADReleaseKeys()
        {
            using var rootKey = _regCurrentUser.OpenSubKey(_progecadRegistryRoot);
            var subKeys = rootKey.GetSubKeyNames();
            return subKeys.Where(key => Regex.Match(key, @"^^R\d\d{1}$").Success);
        }

        /// <summary>
        /// Turns a key such as R21 into Version 21.0 by appending ".0" to the digits, and keeps
        /// only keys equal to progeCADVersion; every key that passes the pattern is three
        /// characters long, so the substring length taken from the first key fits all of them.
        /// </summary>
        private static IEnumerable<string> GetProgeCADReleaseKeys(Version progeCADVersion)
        {
            var progecadKeys = GetProgeCADReleaseKeys();
            return progecadKeys.Where(key => new Version(key.Substring(1, progecadKeys.First().Length - 1) + ".0") == progeCADVersion);
        }

        /// <summary>
        /// Keeps only the exact progeCAD-PRO:ENG language key and points under
        /// Profiles\Default\Config rather than Applications.
        /// </summary>
        private static IEnumerable<string> GetProgeCADSubfolderKeys(string releaseKey)
        {
            string releaseKeyPath = Path.Combine(_progecadRegistryRoot, releaseKey);
            var languageKeys = _regCurrentUser.OpenSubKey(releaseKeyPath).GetSubKeyNames().Where(key => Regex.Match(key, @"^progeCAD-PRO:ENG{1}$").Success);
            return languageKeys.Select(key => Path.Combine(_progecadRegistryRoot, releaseKey, key, "Profiles", "Default", "Config"));
        }

        /// <summary>
        /// Méthode qui renvoie le(s) chemin(s) d'accès à la base de registre de la ou des CAO ciblée(s)
        /// </summary>
        private IEnumerable<string> GetReleaseSubKeys()
        {
            // The first matching family wins, checked in the order AutoCAD 2012, 2013, 2025,
            // GstarCAD, ZWCAD; a DLL matching none of these gets an empty sequence and nothing is
            // written.
            IEnumerable<string> pathSubKeysToRegistryApplications = new List<string>();

            if (_dllInfo.IsAcad2012())
            {
                var releasKeys = GetAcadReleaseKeys_2012();
                return releasKeys.SelectMany(r => GetAcadReleaseSubKeysPaths(r));
            }

            if (_dllInfo.IsAcad2013())
            {
                var releasKeys = GetAcadReleaseKeys_2013();
                return releasKeys.SelectMany(r => GetAcadReleaseSubKeysPaths(r));
            }
            if (_dllInfo.IsAcad2025())
            {
                var releasKeys = GetAcadReleaseKeys_2025();
                return releasKeys.SelectMany(r => GetAcadReleaseSubKeysPaths(r));
            }

            if (_dllInfo.IsGstarCAD())
            {
                var releasKeys = GetGstarcadReleaseKeys();
                return releasKeys.SelectMany(r => GetGstarcadReleaseSubKeysPaths(r));
            }

            if (_dllInfo.IsZwcad())
            {
                // Each ZWCAD root is checked before GetZwcadReleaseKeys calls GetSubKeyNames on
                // it, so a machine with only one of the two roots still works.
                if (_regCurrentUser.OpenSubKey(_zwcadRegistryRoot) != null)
                {
                    var releasKeys = GetZwcadReleaseKeys(_zwcadRegistryRoot);
                    pathSubKeysToRegistryApplications = releasKeys.SelectMany(r => GetZwcadReleaseSubKeys(r, _zwcadRegistryRoot));
                }

                if (_regCurrentUser.OpenSubKey(_zwcadMRegistryRoot) != null)
                {
                    var releaseKeysM = GetZwcadReleaseKeys(_zwcadMRegistryRoot);
                    var pathSubKeysM = releaseKeysM.SelectMany(r => GetZwcadReleaseSubKeys(r, _zwcadMRegistryRoot));

                    // When both roots exist, the ZWCAD paths come first, followed by the ZWCADM
                    // paths.
                    pathSubKeysToRegistryApplications = pathSubKeysToRegistryApplications.Concat(pathSubKeysM);
                }

                return pathSubKeysToRegistryApplications;
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Méthode qui renvoie le(s) chemin(s) d'accès à la base de registre de la ou des CAO ciblée(s)
        /// </summary>
        private IEnumerable<string> GetReleaseApplicationsKeys()
        {
            // Mirrors GetReleaseSubKeys family by family but yields the Applications parents
            // instead of the product keys.
            IEnumerable<string> pathSubKeysToRegistryApplications = new List<string>();

            if (_dllInfo.IsAcad2012())
            {
                var releasKeys = GetAcadReleaseKeys_2012();
                return releasKeys.SelectMany(r => GetAcadApplicationsSubKeysPath(r));
            }

            if (_dllInfo.IsAcad2013())
            {
                var releasKeys = GetAcadReleaseKeys_2013();
                return releasKeys.SelectMany(r => GetAcadApplicationsSubKeysPath(r));
            }
            if (_dllInfo.IsAcad2025())
            {
                var releasKeys = GetAcadReleaseKeys_2025();
                return releasKeys.SelectMany(r => GetAcadApplicationsSubKeysPath(r));

            }
            if (_dllInfo.IsGstarCAD())
            {
                var releasKeys = GetGstarcadReleaseKeys();
                return releasKeys.SelectMany(r => GetGstarcadApplicationsSubKeysPath(r));
            }

            if (_dllInfo.IsZwcad())
            {
                if (_regCurrentUser.OpenSubKey(_zwcadRegistryRoot) != null)
                {
                    var releasKeys = GetZwcadReleaseKeys(_zwcadRegistryRoot);
                    pathSubKeysToRegistryApplications = releasKeys.SelectMany(r => GetZwcadApplicationsReleaseSubKey(r,
                            _zwcadRegistryRoot));
                }

                if (_regCurrentUser.OpenSubKey(_zwcadMRegistryRoot) != null)
                {
                    var releasKeysM = GetZwcadReleaseKeys(_zwcadMRegistryRoot);
                    var pathSubKeysM = releasKeysM.SelectMany(r => GetZwcadApplicationsReleaseSubKey(r,
                        _zwcadMRegistryRoot));

                    pathSubKeysToRegistryApplications = pathSubKeysToRegistryApplications.Concat(pathSubKeysM);
                }
                return pathSubKeysToRegistryApplications;
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it along with any missing parents, so running
        /// setup again overwrites the same values instead of failing.
        /// </summary>
        private void CreatePluginRegistries(string pluginPath)
        {
            using var productKey = _regCurrentUser.CreateSubKey(pluginPath);
            productKey.SetValue(_dllInfo.ProductName, _dllInfo.ProductName);
            // LOADCTRLS and MANAGED are stored as DWORDs, and MANAGED is written as 1 for every
            // product.
            productKey.SetValue("LOADCTRLS", _dllInfo.LOADCTRLS, RegistryValueKind.DWord);
            productKey.SetValue("MANAGED", 1, RegistryValueKind.DWord);
            productKey.SetValue("DESCRIPTION", _dllInfo.ProductName);
            // LOADER holds the installed DLL path, the same path used for command extraction.
            productKey.SetValue("LOADER", _dllInfo.DllInstallationPath);

            var commandKeySubPath = Path.Combine(pluginPath, "Commands");
            using var commandKey = _regCurrentUser.CreateSubKey(commandKeySubPath);

            // Each command name is stored as both the value name and its data; on first setup,
            // reading Commands here triggers the extraction from the DLL.
            Commands.ForEach(cm => commandKey.SetValue(cm, cm));

            var groupKeySubPath = Path.Combine(pluginPath, "Groups");
            using var groupKey = _regCurrentUser.CreateSubKey(groupKeySubPath);
            // Every product gets the same BT_CMDS group entry.
            groupKey.SetValue("BT_CMDS", "BT_CMDS");
        }
    }
}
