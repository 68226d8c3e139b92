/*
 * Holds one CAD target entry from the JSON together with the installation folder and product name,
 * and classifies that target so Installer can pick an install route.
 */
using System.IO;

namespace MelvaLia
{
    public class DllInformation : IDllInformation
    {
        private readonly string _installationFolder;

        public string Version { get; }

        public string CadProgram { get; }

        public string SimplePath { get; }

        public string ProductName { get; }

        public string CadCommand { get; }

        public int LOADCTRLS { get; }

        /// <summary>
        /// Resolves the DLL against the installation folder; for example, folder R and Path
        /// bin\x.dll give R\bin\x.dll.
        /// </summary>
        public string DllInstallationPath => Path.Combine(_installationFolder, SimplePath);


        internal DllInformation(string installationFolder, Information info, string productName)
        {
            _installationFolder = installationFolder;
            Version = info.Version;
            CadProgram = info.CadApp;
            SimplePath = info.Path;
            ProductName = productName;
            CadCommand = info.CadCommand;
            LOADCTRLS = info.LOADCTRLS;
        }

        /// <summary>
        /// True for AutoCAD, ZWCAD and GstarCAD targets, which Installer sends to RegistryEditor
        /// instead of the folder-copy helpers.
        /// </summary>
        public bool SupportsRegistryEditor() => IsAcad() || IsZwcad() || IsGstarCAD();

        /// <summary>
        /// Both sides are upper-cased, so Autocad, AUTOCAD and autocad all match.
        /// </summary>
        public bool IsAcad() => CadProgram.ToUpper() == "Autocad".ToUpper();

        public bool IsZwcad() => CadProgram.ToUpper() == "Zwcad".ToUpper();

        public bool IsProgeCad() => CadProgram.ToUpper() == "Progecad2020".ToUpper() || CadProgram.ToUpper() == "Progecad2022".ToUpper() ||  CadProgram.ToUpper() == "Progecad2024".ToUpper() ||  CadProgram.ToUpper() == "Progecad2025".ToUpper();

        public bool IsAcad2012() => IsAcad() && Version.ToUpper() == "2012".ToUpper();

        public bool IsAcad2013() => IsAcad() && Version.ToUpper() == "2013".ToUpper();

        public bool IsAcad2025() => IsAcad() && Version.ToUpper() == "2025".ToUpper();

        /// <summary>
        /// Unlike the checks above, this uses case-sensitive prefixes, so ActCAD2023Pro matches but
        /// actcad2023pro does not.
        /// </summary>
        public bool IsActCAD() => CadProgram.StartsWith("ActCAD2022") || CadProgram.StartsWith("ActCAD2023") || CadProgram.StartsWith("ActCAD2024");

        public bool IsGstarCAD() => CadProgram.StartsWith("Gstarcad");
    }
}
