/*
 * Pairs a product name with an array of Information entries.
 */
namespace MelvaLia
{
    public interface IProductAssembly
    {
        string Name { get; set; }

        Information[] Information { get; set; }
    }
}
