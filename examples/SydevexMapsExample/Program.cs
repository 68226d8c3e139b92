/*
 * Loads parcels.json from the program folder into a table and keys each row's polygon to its KAEK
 * value. It hands all the polygons to PointNameComposer in one call, numbering corners with text
 * 1.5 high. It then looks each original polygon up in the result to print its composed and zipped
 * names, and each distinct shell corner with its label centre.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetTopologySuite.Geometries;
using Sydevex.Maps.Extensions;
using Sydevex.Maps.JsonOperations;
using Sydevex.Maps.PointNames;

namespace SydevexMapsExample
{
    /// <summary>
    /// Reads the cadastral JSON it ships, names the corners of its parcels and prints each
    /// parcel's names with its label centres.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var table = new KtimaJson().KtimaJsonToFDT(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "parcels.json"));
            var corners = new PointNameType { Type = PointNameTypeEnum.Number, TextHeight = 1.5 };
            // A row whose geometry is not a Polygon makes the cast throw. KAEK is read as a
            // string.
            var parcels = table.ToList().ToDictionary(row => (Polygon)row.Geometry, row => (string)row["KAEK"]);

            // The result is looked up below by the same Polygon objects that are passed in here,
            // through named[parcel.Key].
            var named = new PointNameComposer(parcels.Keys.Select(p => (p, corners)).ToList()).GetPolygonsWithLabels();

            foreach (var parcel in parcels)
            {
                var polygon = named[parcel.Key];
                Console.WriteLine($"{parcel.Value}: {polygon.ComposeName()}   ({polygon.ComposeZippedName()})");
                foreach (var corner in polygon.Shell.Coordinates.Distinct())
                {
                    Console.WriteLine($"  {corner.Label,-3} at {corner.X:F2}, {corner.Y:F2}  label centre {corner.LabelCenter.X:F2}, {corner.LabelCenter.Y:F2}");
                }
            }
        }
    }
}
