/*
 * Describes a CAD plug-in DLL to the registry code: its installed path, product name, version and
 * target CAD program, with checks for which CAD program and release family it targets.
 */
namespace MelvaLia
{
    public interface IDllInformation
    {
        string DllInstallationPath { get; }
        string ProductName { get; }
        string Version { get; }
        string CadProgram { get; }
        string SimplePath { get; }
        int LOADCTRLS { get; }

        bool SupportsRegistryEditor();

        bool IsAcad();
        bool IsZwcad();
        bool IsProgeCad();
        bool IsAcad2012();
        bool IsAcad2013();

        bool IsAcad2025();
        bool IsGstarCAD();
    }
}
