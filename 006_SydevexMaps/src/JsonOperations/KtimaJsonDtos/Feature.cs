/*
 * Pairs one feature's attribute values with its ring geometry.
 */
#nullable disable

namespace Sydevex.Maps.JsonOperations.KtimaJsonDtos
{
    internal class Feature
    {
        public Attributes Attributes { get; set; }
        public Geometry Geometry { get; set; }
    }
}
