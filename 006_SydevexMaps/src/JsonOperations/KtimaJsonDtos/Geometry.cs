/*
 * Holds the rings as a three-level jagged array of strings.
 */
#nullable disable

namespace Sydevex.Maps.JsonOperations.KtimaJsonDtos
{
    internal class Geometry
    {
        public string[][][] Rings { get; set; }
    }
}
