using System.Collections.Generic;
using Sydevex.Maps.Extensions;

namespace KtimaDGM.Classes
{
    /// <summary>
    /// What the import settings dialog is given about a file, and the options it returns.
    /// </summary>
    public static class ShapefileUtil
    {
        public enum ShapeGeometryTypeEnum
        {
            Point,
            Polyline,
            Polygon
        }

        public enum CentroidTypeEnum
        {
            None,
            ToPoint,
            ToText
        }

        public class ParametersOptions
        {
            public ShapeGeometryTypeEnum ShpType { get; set; }

            public List<string> ColumnNames { get; set; } = new List<string>();

            public List<string> NumericColumnNames { get; set; } = new List<string>();

            /// <summary>
            /// The drawing's layers.
            /// </summary>
            public List<string> Layers { get; set; } = new List<string>();

            /// <summary>
            /// The codepage named in the shapefile's .cpg, if any.
            /// </summary>
            public string Cpg { get; set; }
        }

        public class ReadOptions
        {
            public string Codepage { get; set; }

            public LayerOption LayerToChoose { get; } = new LayerOption();

            public ElevationOption ElevationOption { get; } = new ElevationOption();

            public CentroidOption CentroidOption { get; } = new CentroidOption();
        }

        /// <summary>
        /// Either a fixed drawing layer or the field whose values name the layers.
        /// </summary>
        public class LayerOption
        {
            public string DwgLayer { get; set; }

            public string ShpLayer { get; set; }
        }

        /// <summary>
        /// Either a fixed elevation or the field that holds it.
        /// </summary>
        public class ElevationOption
        {
            public double DefaultElevation { get; set; }

            public string ElevationFromShp { get; set; }
        }

        public class CentroidOption
        {
            public CentroidTypeEnum CentroidType { get; set; }

            public string Layer { get; set; }

            public string CentroidTextField { get; set; }

            public double TextHeight;
        }

        public static List<string> GetEncodings() => ShapefileReader.GetEncodings();
    }
}
