/*
 * Read-write record of a version, CAD application, path, CAD command and LOADCTRLS value.
 */
namespace MelvaLia
{
    public interface IInformation
    {
        string Version { get; set; }

        string CadApp { get; set; }

        string Path { get; set; }

        string CadCommand { get; set; }

        int LOADCTRLS { get; set; }
    }
}
