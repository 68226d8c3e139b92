/*
 * Attribute values of one feature: a KAEK string and an AREA number.
 */
#nullable disable

namespace Sydevex.Maps.JsonOperations.KtimaJsonDtos
{
    internal class Attributes
    {
        public string KAEK { get; set; }
        public float AREA { get; set; }
    }
}
