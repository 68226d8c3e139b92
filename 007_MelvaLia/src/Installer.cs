/*
 * Installs or uninstalls one product across the CAD targets listed in its JSON entry. The
 * constructor turns each target entry into a DllInformation. Install then routes each target
 * either to RegistryEditor or, for progeCAD and ActCAD, to a helper that copies from a per-edition
 * subfolder of the installation folder. Uninstall reverses only the registry-based targets, then
 * deletes the files and folders named in a per-product list under the user's application data
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelvaLia
{
    public class Installer
    {
        public string ProductName { get; }

        public List<DllInformation> Dlls { get; set; }

        public string InstallationFolder { get; }


        public Installer(string installationFolder, IProductAssembly pAssembly)
        {
            InstallationFolder = installationFolder;
            ProductName = pAssembly.Name;
            // ToList builds the DllInformation objects once, so Install and Uninstall see the same
            // entries.
            Dlls = pAssembly.Information.Select(info => new DllInformation(installationFolder, info, ProductName)).ToList();
        }

        internal void Install(string installationFolder)
        {
            foreach (var dllInfo in Dlls)
            {
                // Registry-capable targets are handled entirely by RegistryEditor; continue skips
                // the folder-based branches for them.
                if (dllInfo.SupportsRegistryEditor())
                {
                    RegistryEditor regEdit = new RegistryEditor(dllInfo);
                    regEdit.SetupRegistry();
                    continue;
                }

                // Folder-based targets are skipped without error when the installation folder is
                // missing.
                if (Directory.Exists(installationFolder))
                {
                    if (dllInfo.IsProgeCad())
                    {

                        ProgecadInstallationHelper helper = new ProgecadInstallationHelper();
                        // Each edition installs from its own subfolder and is skipped if that
                        // subfolder is absent; for example, CadProgram Progecad2024 uses
                        // <installation folder>\ProgeCAD2024. ToUpper makes the match
                        // case-insensitive.
                        if (dllInfo.CadProgram.ToUpper() == "ProgeCAD2020".ToUpper())
                        {
                            var progecadFolder = Path.Combine(installationFolder, "ProgeCAD2020");
                            if (Directory.Exists(progecadFolder))
                            {
                                helper.InstallToProgeCAD(ProductName, progecadFolder, dllInfo);
                            }

                        }
                        else if (dllInfo.CadProgram.ToUpper() == "ProgeCAD2022".ToUpper())
                        {
                            var progecadFolder = Path.Combine(installationFolder, "ProgeCAD2022");
                            if (Directory.Exists(progecadFolder))
                            {
                                helper.InstallToProgeCAD(ProductName, progecadFolder, dllInfo);
                            }
                        }
                        else if (dllInfo.CadProgram.ToUpper() == "ProgeCAD2024".ToUpper())
                        {
                            var progecadFolder = Path.Combine(installationFolder, "ProgeCAD2024");
                            if (Directory.Exists(progecadFolder))
                            {
                                helper.InstallToProgeCAD(ProductName, progecadFolder, dllInfo);
                            }
                        }
                        else if (dllInfo.CadProgram.ToUpper() == "ProgeCAD2025".ToUpper())
                        {
                            var progecadFolder = Path.Combine(installationFolder, "ProgeCAD2025");
                            if (Directory.Exists(progecadFolder))
                            {
                                helper.InstallToProgeCAD(ProductName, progecadFolder, dllInfo);
                            }
                        }
                        else
                        {
                            helper.InstallToProgeCAD(ProductName, installationFolder, dllInfo);
                        }
                    }

                    // This is not an else-if, but IsProgeCad and IsActCAD cannot both be true for
                    // one CadProgram value, so at most one helper runs.
                    if (dllInfo.IsActCAD())
                    {
                        ActcadInstallationHelper helper = new ActcadInstallationHelper();

                        // The year prefix picks the source subfolder; for example, ActCAD2023Pro
                        // installs from <installation folder>\ActCAD2023. The edition suffix
                        // matters only to the helper's registry lookup.
                        if (dllInfo.CadProgram.StartsWith("ActCAD2022"))
                        {
                            var actcadFolder = Path.Combine(installationFolder, "ActCAD2022");
                            if (Directory.Exists(actcadFolder))
                            {
                                helper.InstallToActCAD(ProductName, actcadFolder, dllInfo);
                            }
                        }
                        else if (dllInfo.CadProgram.StartsWith("ActCAD2023"))
                        {
                            var actcadFolder = Path.Combine(installationFolder, "ActCAD2023");
                            if (Directory.Exists(actcadFolder))
                            {
                                helper.InstallToActCAD(ProductName, actcadFolder, dllInfo);
                            }
                        }
                        else if (dllInfo.CadProgram.StartsWith("ActCAD2024"))
                        {
                            var actcadFolder = Path.Combine(installationFolder, "ActCAD2024");
                            if (Directory.Exists(actcadFolder))
                            {
                                helper.InstallToActCAD(ProductName, actcadFolder, dllInfo);
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Only registry-capable targets get a per-target undo; all other cleanup depends on the
        /// paths listed in the product's text file.
        /// </summary>
        internal void Uninstall(string productName)
        {
            foreach (var dllInfo in Dlls)
            {
                if (dllInfo.SupportsRegistryEditor())
                {
                    RegistryEditor regEditor = new RegistryEditor(dllInfo);
                    regEditor.DeleteRegistry();
                }
            }

            // Runs even when no target used the registry.
            CuiEraser(productName);
        }

        /// <summary>
        /// Reads &lt;AppData&gt;\&lt;product&gt;.txt line by line. A path ending in .cui or .cuix
        /// is deleted as a file, any other existing directory is deleted recursively, and blank or
        /// nonexistent paths are skipped. A missing list file means nothing happens.
        /// </summary>
        private void CuiEraser(string productName)
        {
            var txtPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), productName + ".txt");

                if (File.Exists(txtPath))
                {
                    // File.ReadLines streams the file, and its reader closes when the loop ends,
                    // which lets the list file be deleted afterwards.
                    foreach (var line in File.ReadLines(txtPath))
                    {
                        if (line != "")
                        {
                            // EndsWith is case-sensitive here, so a line ending in .CUIX is
                            // treated as a folder path instead.
                            if (line.EndsWith(".cuix") || line.EndsWith(".cui"))
                            {
                                if (File.Exists(line))
                                {
                                    File.Delete(line);
                                }
                                // Skips the folder branch even when the .cui file was already
                                // gone.
                                continue;
                            }
                        }

                        // The folder is removed with its subfolders.
                        if (line != "" && !line.EndsWith(".cuix") && !line.EndsWith(".cui") && Directory.Exists(line))
                        {
                            var files = Directory.GetFiles(line);
                            foreach (var file in files)
                            {
                                File.Delete(file);
                            }

                            Directory.Delete(line, true);
                        }
                    }

                    // Deleted last, so if an earlier delete throws, the exception leaves the list
                    // file in place for a later run.
                    File.Delete(txtPath);

                }
        }
    }
}
