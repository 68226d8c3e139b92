/*
 * Describes one attribute column by name, type text and length.
 */
#nullable disable
using System;

namespace Sydevex.Maps.JsonOperations.KtimaJsonDtos
{
    internal class Field
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public int Length { get; set; }
    }
}
