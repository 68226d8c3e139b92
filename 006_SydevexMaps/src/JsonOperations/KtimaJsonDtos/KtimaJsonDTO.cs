/*
 * Top-level shape of the JSON: display field, geometry type, spatial reference, field descriptions
 * and features.
 */
#nullable disable

namespace Sydevex.Maps.JsonOperations.KtimaJsonDtos
{
    internal class KtimaJsonDTO
    {
        public string DisplayFieldName { get; set; }
        public string GeometryType { get; set; }
        public Spatialreference SpatialReference { get; set; }
        public Field[] Fields { get; set; }
        public Feature[] Features { get; set; }
    }
}
