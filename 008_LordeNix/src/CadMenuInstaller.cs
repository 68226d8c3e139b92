using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace LordeNix
{
    public class CadMenuInstaller
    {
        private readonly Type _clientType;
        private readonly string _productName;
        private readonly FileInfo _cuiFile;
        private readonly string _cadType;
        private readonly List<FileInfo> _fileLst;

        /// <summary>
        /// Constructor to be used for client installation
        /// </summary>
        /// <param name="clientType">Type of client object. i.e. AcadObject or ZcadObject</param>
        /// <param name="productName">Product name</param>
        /// <param name="cuiFile">The cui resource file</param>
        /// <param name="cadType">Cad type. i.e. 'Zw' for Zwcad, 'Pso' for ProgeAcad, 'Act' for ActCAD, 'Aut' for Autocad  </param>
        public CadMenuInstaller(Type clientType, string productName, FileInfo cuiFile, string cadType)
        {
            _clientType = clientType;
            _productName = productName;
            _cuiFile = cuiFile;
            _cadType = cadType;
        }

        /// <summary>
        /// Constructor to be used for client/roverside installation
        /// </summary>
        /// <param name="clientType">Type of client object. i.e. AcadObject or ZcadObject</param>
        /// <param name="productName">Product name</param>
        /// <param name="cuiFile">The cui resource file</param>
        /// <param name="fileLst">Files for copying to specific folder</param>
        /// <param name="cadType">Cad type. i.e. 'Zw' for Zwcad, 'Pso' for ProgeAcad, 'Act' for ActCAD, 'Aut' for Autocad  </param>
        public CadMenuInstaller(Type clientType, string productName, FileInfo cuiFile, List<FileInfo> fileLst, string cadType)
        {
            _clientType = clientType;
            _productName = productName;
            _cuiFile = cuiFile;
            _cadType = cadType;
            _fileLst = fileLst;
        }

        /// <summary>
        /// The name of the cui file
        /// </summary>
        private string CuiFileName
        {
            get { return _cuiFile.Name; }
        }

        /// <summary>
        /// The directory path of the cui file
        /// </summary>
        private string CuiPath
        {
            get { return Path.GetDirectoryName(_cuiFile.FullName); }
        }

        /// <summary>
        /// Installs the application menu
        /// </summary>
        public void InstallMenus()
        {
            CuiInstallationData cuiInstallationData = GetCuiInstallationData();

            string menuFilePath = GetUserCuiPath(
                cuiInstallationData.Prefix,
                cuiInstallationData.Version);

            // Old menu, cui, cuix, mnu and png files are removed first because the CopyTo below
            // throws if the destination file already exists.
            DeletePrexistingFiles(menuFilePath);

            CopyCuiFilesToMenuFilePath(menuFilePath);

            try
            {
                // Autocad, IntelliCAD and Gstarcad share the partial-menu route. Zwcad loads
                // through its menu groups instead.
                if (ClientIsAcad())
                {
                    InstallMenusProgeAcad(menuFilePath,
                        commandName: cuiInstallationData.CommandName,
                        cuiInstallationData.Version,
                        _cadType);
                }
                else if (ClientIsZwcad())
                {
                    InstallMenusZwcad(menuFilePath,
                        commandName: cuiInstallationData.CommandName);
                }
                else if (ClientIsIntelicad())
                {
                    InstallMenusProgeAcad(menuFilePath,
                        commandName: cuiInstallationData.CommandName,
                        cuiInstallationData.Version,
                        _cadType);
                }
                else if (ClientIsGstarcad())
                {
                    InstallMenusProgeAcad(menuFilePath,
                        commandName: cuiInstallationData.CommandName,
                        cuiInstallationData.Version,
                        _cadType);
                }

                MessageBox.Show(string.Format("Η εγκατάσταση του {0} ολοκληρώθηκε επιτυχώς", _productName));
            }
            catch (Exception e)
            {
                MessageBox.Show("Παρουσιάστηκε πρόβλημα εγκατάστασης. \n\n" + e.Message);
            }
        }

        /// <summary>
        /// Copies the additional files to the support path of the cad application
        /// </summary>
        public void InstallFilesToSupport()
        {
            CuiInstallationData cuiInstallationData = GetCuiInstallationData();

            string menuFilePath = GetUserCuiPath(
                cuiInstallationData.Prefix,
                cuiInstallationData.Version);

            CopyFilesToSupportPath(menuFilePath,
                commandName: cuiInstallationData.CommandName,
                fileNameLst: _fileLst,
                cuiInstallationData.Version,
                _cadType);
        }

        /// <summary>
        /// Gets the installation data based on the type of client
        /// </summary>
        /// <returns>Installation data</returns>
        private CuiInstallationData GetCuiInstallationData()
        {
            if (ClientIsIntelicad())
            {
                string dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                DirectoryInfo info = new DirectoryInfo(dllPath);

                // The product is detected by the name of the folder holding the executing
                // assembly: a folder starting with "ProgeCAD" means ProgeCAD, and anything else is
                // treated as ActCAD.
                if (info.Name.StartsWith("ProgeCAD"))
                {
                    return new CuiInstallationData("ProgeCAD", InvokeGetSystemVariableMethod("ICADVER"), "ROAMABLEROOTPREFIX");
                }
                else
                {
                    return new CuiInstallationData("ActCAD", InvokeGetSystemVariableMethod("ICADVER"), "ROAMABLEROOTPREFIX");
                }
            }
            else if (ClientIsZwcad())
            {
                return new CuiInstallationData("Zwcad", InvokeGetSystemVariableMethod("ACADVER"), "ZWCADPREFIX");
            }
            else if (ClientIsAcad())
            {
                return new CuiInstallationData("Acad", InvokeGetSystemVariableMethod("ACADVER"), "ACADPREFIX");
            }
            else if (ClientIsGstarcad())
            {
                return new CuiInstallationData("Gstarcad", InvokeGetSystemVariableMethod("ACADVER"), "ACADPREFIX");
            }

            // An unknown client yields empty fields, so the user path becomes the product folder
            // itself.
            return new CuiInstallationData("", "", "");
        }

        /// <summary>
        /// Tries to get the cui user path
        /// </summary>
        /// <param name="prefix">Application name</param>
        /// <param name="version">Autocad version</param>
        /// <returns>User cui file directory path</returns>
        private string GetUserCuiPath(string prefix, string version)
        {
            var userCuiPathLastFolders = new[] { _productName, prefix, version };
            // The layout is ApplicationData\product\prefix\version. The folder is created when it
            // is missing.
            var menuFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                            Path.Combine(userCuiPathLastFolders));

            // Check if the path exists. If not, create it
            if (!Directory.Exists(menuFilePath))
            {
                Directory.CreateDirectory(menuFilePath);
            }

            if (prefix != "ProgeCAD")
            {
                WriteSupportCuiPath(menuFilePath);
            }

            return menuFilePath;
        }

        /// <summary>
        /// Deletes older menu files
        /// </summary>
        /// <param name="menuFilePath">Menu files directory path</param>
        private void DeletePrexistingFiles(string menuFilePath)
        {
            DirectoryInfo di = new DirectoryInfo(menuFilePath);

            List<FileInfo> cadMenuFiles = new[] { "*.mnr", "*.cui", "*.cuix", "*.mnu", "*.png" }.SelectMany(i => di.GetFiles(i, SearchOption.TopDirectoryOnly)).ToList();

            cadMenuFiles.ForEach(f => f.Delete());
        }

        /// <summary>
        /// Deletes older menu icon files
        /// </summary>
        /// <param name="menuFilePath">Menu files directory path</param>
        private void DeleteIconFiles(string menuFilePath)
        {
            DirectoryInfo di = new DirectoryInfo(menuFilePath);

            var cadMenuFiles = new[] { "*.png" }.SelectMany(i => di.GetFiles(i, SearchOption.TopDirectoryOnly)).ToList();

            cadMenuFiles.ForEach(f => f.Delete());
        }

        /// <summary>
        /// Copies cui file from installation directory to proge/act cad cui directory path
        /// </summary>
        /// <param name="menuFilePath">The cui directory path for cad application</param>
        private void CopyCuiFilesToMenuFilePath(string menuFilePath)
        {
            string newPath = Path.Combine(menuFilePath, _cuiFile.Name);
            _cuiFile.CopyTo(newPath);
        }

        /// <summary>
        /// Copies icons from sources path to cui directory path
        /// </summary>
        /// <param name="iconOriginPath"> The path of the icon directory</param>
        /// <param name="iconFinalPath">>The cui directory path for cad application</param>
        private void CopyCuiImagesToMenuFilePath(string iconOriginPath,string iconFinalPath)
        {
            DeleteIconFiles(iconFinalPath);

            DirectoryInfo di = new DirectoryInfo(iconOriginPath);

            var cadMenuFiles = new[] {"*.png"}.SelectMany(i => di.GetFiles(i, SearchOption.TopDirectoryOnly)).ToList();
            
            cadMenuFiles.ForEach(f =>
            {
                f.CopyTo(Path.Combine(iconFinalPath ,f.Name));
            });
        }

        /// <summary>
        /// Gets the client determined environment variable
        /// </summary>
        /// <param name="param">Paramter to pass in GetSystemVariable method</param>
        /// <returns>The value of the system variable</returns>
        private string InvokeGetSystemVariableMethod(string param)
        {
            var methodName = "GetSystemVariable";

            // The value is cut to its first four characters, so a version string such as "24.1s
            // (LMS Tech)" becomes "24.1". A result shorter than four characters throws here. A
            // method missing on the type falls back to the base type, and if both are missing the
            // result is empty.
            return _clientType.GetMethod(methodName)?.Invoke(null, new object[] { param }).ToString().Substring(0, 4)
                   ?? _clientType.BaseType.GetMethod(methodName)?.Invoke(null, new object[] { param }).ToString().Substring(0, 4) ?? string.Empty;
        }

        /// <summary>
        /// Whether the client is Autocad or not
        /// </summary>
        /// <returns>True, if client is Autocad</returns>
        private bool ClientIsAcad()
        {
            return _clientType.FullName.Contains("Autodesk");
        }

        /// <summary>
        /// Whether the client is ZwCAD or not
        /// </summary>
        /// <returns>True, if client is ZwCAD</returns>
        private bool ClientIsZwcad()
        {
            return _clientType.FullName.Contains("ZwCAD");
        }

        /// <summary>
        /// Whether the client is IntelliCAD or not
        /// </summary>
        /// <returns>True, if client is IntelliCAD</returns>
        private bool ClientIsIntelicad()
        {
            return _clientType.FullName.Contains("IntelliCAD");
        }

        /// <summary>
        /// Whether the client is Gstar CAD or not
        /// </summary>
        /// <returns>True, if client is Gstar CAD</returns>
        private bool ClientIsGstarcad()
        {
            return _clientType.FullName.Contains("Gssoft");
        }

        /// <summary>
        /// Performs the installation of the menu file for ProgeAcad client
        /// </summary>
        /// <param name="menuFilePath">The directory path location of the menu file</param>
        /// <param name="commandName">Command name in which the SetEnvironmentVariable is applied</param>
        /// <param name="version">Cad version</param>
        /// <param name="cadType">Cad type</param>
        private void InstallMenusProgeAcad(string menuFilePath,
                                           string commandName,
                                           string version,
                                           string cadType)
        {
            string cuiPath = UninstallMenusProgeAutoCAD(menuFilePath);

            try
            {

                CopyCuixToSupportPath(menuFilePath,
                    commandName,
                    version,
                    cadType);
            }
            catch
            {
                // A copy failure is reported but does not stop the partial menu from being
                // reloaded.
                MessageBox.Show("CopyCuixToSupportPath\n"+ menuFilePath +"\n" + commandName +"\n"+ version);
            }

            // The menu is loaded from the user folder path returned by the unload step, not from
            // the support folder.
            _clientType.GetMethod("LoadPartialMenu").Invoke(null, new object[] { cuiPath });
        }

        /// <summary>
        /// Performs the installation of the menu file for ZwCAD client
        /// </summary>
        /// <param name="menuFilePath">The menu file location</param>
        /// <param name="commandName">Command name in which the SetEnvironmentVariable is applied</param>
        private void InstallMenusZwcad(string menuFilePath, string commandName)
        {
            dynamic zwcad = _clientType.GetProperty("ZcadApplication").GetValue(null, null);

            try
            {
                dynamic menuGroup;

                // Every menu group named as the upper-cased product name is unloaded, so the load
                // below does not duplicate an already loaded group.
                for (int i = 0; (bool)(zwcad.MenuGroups.Count > i); i++)
                {
                    menuGroup = zwcad.MenuGroups[i];

                    if ((bool)(menuGroup.Name == _productName.ToUpper()))
                    {
                        menuGroup.Unload();
                    }
                }

                CopyCuixToSupportPath(menuFilePath, commandName);

                zwcad.MenuGroups.Load(Path.Combine(menuFilePath, CuiFileName));
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Deinstalls the application menu (if there was installed) for ProgeAutocad, IntelliCad and Gstar.
        /// </summary>
        /// <param name="menuFilePath">The directory path through which the menu file is located</param>
        private string UninstallMenusProgeAutoCAD(string menuFilePath)
        {
            string cuiPath = Path.Combine(menuFilePath ,CuiFileName);

            _clientType.GetMethod("UnloadPartialMenu").Invoke(null, new object[] { cuiPath });

            return cuiPath;
        }

        private void CopyFilesToSupportPath(string menuFilePath,  string commandName, List<FileInfo> fileNameLst, string version = "", string cadType = "")
        {
            string supportPath = GetClientType(version, cadType).GetMethod("GetSystemVariable").Invoke(null, new object[] { commandName }).ToString().Trim().Split(';')[0];

            // Only the list given to the second constructor is copied. When it is null, the
            // support path is still queried but nothing is copied.
            if (_fileLst != null)
            {
                foreach (var file in fileNameLst)
                {
                    // This yields just file.Name. Each file is taken from the cui file's folder.
                    string fileName = Path.GetFileName(Path.Combine(menuFilePath, file.Name));

                    TryCopy(supportPath, Path.Combine(CuiPath, file.Name), Path.Combine(supportPath, fileName));
                }
            }
        }

        /// <summary>
        /// Tries to copy cuix file from cuiPath (within the installation folder) to the support paths
        /// of cad applications
        /// </summary>
        /// <param name="menuFilePath">The menu file location</param>
        /// <param name="commandName">Command Name to be queried</param>
        /// <param name="version">Cad versin to be queried</param>
        /// <param name="cadType">Cad type to be queried</param>
        private void CopyCuixToSupportPath(string menuFilePath, string commandName, string version = "", string cadType = "")
        {

            Type client = GetClientType(version, cadType);

            string[] supportPath = null;

            try
            {
                // Only the first entry of the semicolon-separated support path list is used as the
                // target folder.
                supportPath = client.GetMethod("GetSystemVariable").Invoke(null, new object[] { commandName }).ToString().Trim().Split(';');
            }
            catch
            {
                try
                {
                    // When the chosen client type lacks GetSystemVariable or the call throws, the
                    // base type is tried. If both fail, supportPath stays null and nothing is
                    // copied.
                    supportPath = client.BaseType.GetMethod("GetSystemVariable").Invoke(null, new object[] { commandName }).ToString().Trim().Split(';');
                }
                catch 
                { 
                }
                
            }


            if (supportPath != null)
            {
                string path = supportPath[0];

                // Climbs three folders above the first support path and takes that folder's name.
                // It is compared against "ZWCAD" and "PSOFT" below to pick the cuix file name and
                // whether icons are copied into the support folder.
                string cadFolderName = new DirectoryInfo(Path.GetDirectoryName(Path.Combine(path, "..\\..\\..\\"))).Name;

                string cuiName = _productName + ".cuix";

                if (cadFolderName.Equals("ZWCAD"))
                {
                    cuiName = _productName + "ZW.cuix";
                }

                if (cadFolderName.Equals("PSOFT"))
                {
                    // Version 20.0 of the PSOFT family takes the older .cui format instead of
                    // .cuix.
                    if (version == "20.0")
                        cuiName = _productName + ".cui";

                    // For PSOFT these icon copies run once here and again below. Each call deletes
                    // the existing png files in the target first, so repeating them is harmless.
                    CopyCuiImagesToMenuFilePath(CuiPath , menuFilePath);
                    CopyCuiImagesToMenuFilePath(CuiPath , path);
                }

                string menuFileName = Path.GetFileName(Path.Combine(menuFilePath, cuiName));

                TryCopy(path, Path.Combine(CuiPath, cuiName), Path.Combine(path, menuFileName));

                // PSOFT support paths are not recorded. In the same way, GetUserCuiPath skips
                // recording for the ProgeCAD prefix.
                if (!cadFolderName.Equals("PSOFT"))
                {
                    WriteSupportCuiPath(Path.Combine(path, cuiName));
                }

                CopyCuiImagesToMenuFilePath(CuiPath, menuFilePath);
                CopyCuiImagesToMenuFilePath(CuiPath, path);
            }
        }

        /// <summary>
        /// Returns the client type to be queried for the given version
        /// </summary>
        /// <returns>The client type or its base type</returns>
        private Type GetClientType(string version, string cadType = "")
        {
            var client = _clientType;

            // An empty version, produced when no client brand matched, skips all checks and keeps
            // the client type itself. A non-numeric version throws in the Version constructor.
            if (version != "")
            {
                var dversion = new Version(version);

                if (ClientIsIntelicad())
                {
                    if (cadType != "ActCAD")
                    {
                        var actVersion = new Version("22.0");

                        if (dversion >= actVersion)
                        {
                            client = _clientType.BaseType;
                        }
                    }
                    else
                    {
                        var actVersion = new Version("11.1");
                        if (dversion >= actVersion)
                        {
                            client = _clientType.BaseType;
                        }
                    }
                }

                // This check applies to every brand and runs after the IntelliCAD checks. Any
                // version above 18.2 therefore selects the base type, whatever the IntelliCAD
                // result was. For example, "18.1" keeps the client type, while "19.0" uses the
                // base type.
                if (version != "")
                {
                    var actVersion = new Version("18.2");

                    if (dversion > actVersion)
                    {
                        client = _clientType.BaseType;
                    }
                }
            }

            return client;
        }

        /// <summary>
        /// Tries to copy a file from a path to another
        /// </summary>
        /// <param name="supportPath">The directory that must exist</param>
        /// <param name="source">The source file</param>
        /// <param name="destination">The destination file</param>
        private bool TryCopy(string supportPath, string source, string destination)
        {
            try
            {
                // A missing support folder or source file is reported and false is returned
                // without throwing. An existing destination is deleted so File.Copy can overwrite
                // it.
                if (Directory.Exists(supportPath) && File.Exists(source))
                {
                    if (File.Exists(destination))
                    {
                        File.Delete(destination);
                    }
                    File.Copy(source, destination);
                    return true;
                }
                else
                {
                    MessageBox.Show(supportPath + " or " + source + " not exist");
                }
            } 
            catch (Exception e)
            {
                MessageBox.Show("Try to copy from " + source + " to " + destination + " \n\n " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Write the full path of the support path to a txt file for later use
        /// </summary>
        /// <param name="supportCuiPath">The path to be written</param>
        private void WriteSupportCuiPath(string supportCuiPath)
        {
            // The file lives directly in ApplicationData as the product name with a .txt
            // extension, holding one path per line.
            string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _productName + ".txt");

            if (!File.Exists(fileName))
            {
                using (StreamWriter sw = File.CreateText(fileName))
                {
                    sw.WriteLine(supportCuiPath);
                }
            }
            else
            {
                // A line is appended only when an identical one is not already present, so
                // repeated installs do not add duplicates.
                if (!File.ReadAllLines(fileName).ToList().Any(x => x.Equals(supportCuiPath)))
                {
                    using (StreamWriter sw = File.AppendText(fileName))
                    {
                        sw.WriteLine(supportCuiPath);
                    }
                }
            }
        }
    }
}
