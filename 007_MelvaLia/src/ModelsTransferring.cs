/*
 * Shapes that Newtonsoft fills from installation_app_data.json: a list of products, each with a
 * name and one Information entry per CAD target.
 */
namespace MelvaLia
{
    public class DataTransferObject
    {
        public ProductAssembly[] ProductAssemblies { get; set; }
    }

    public class ProductAssembly : IProductAssembly
    {
        public string Name { get; set; }

        public Information[] Information { get; set; }
    }

    public class Information : IInformation
    {
        public string Version { get; set; }

        public string CadApp { get; set; }

        public string Path { get; set; }

        public string CadCommand { get; set; }

        public int LOADCTRLS { get; set; }
    }
}
