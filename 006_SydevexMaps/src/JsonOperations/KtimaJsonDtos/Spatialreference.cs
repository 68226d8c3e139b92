/*
 * Holds the spatial reference as a single integer Wkid.
 */
#nullable disable

namespace Sydevex.Maps.JsonOperations.KtimaJsonDtos
{
    internal class Spatialreference
    {
        public int Wkid { get; set; }
    }
}
