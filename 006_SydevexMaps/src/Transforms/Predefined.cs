using GeoAPI.CoordinateSystems;
using ProjNet.CoordinateSystems;

namespace Sydevex.Maps.Transforms
{
    /// <summary>
    /// Coordinate systems used by the maps.
    /// </summary>
    public static class Predefined
    {
        /// <summary>
        /// GGRS87 / Greek Grid (EPSG:2100), the Greek national grid (ΕΓΣΑ87).
        /// </summary>
        public static ICoordinateSystem GreekGrid { get; } = (ICoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(
            "PROJCS[\"GGRS87 / Greek Grid\",GEOGCS[\"GGRS87\",DATUM[\"Greek_Geodetic_Reference_System_1987\"," +
            "SPHEROID[\"GRS 1980\",6378137,298.257222101,AUTHORITY[\"EPSG\",\"7019\"]],TOWGS84[-199.87,74.79,246.62,0,0,0,0]," +
            "AUTHORITY[\"EPSG\",\"6121\"]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]]," +
            "UNIT[\"degree\",0.0174532925199433,AUTHORITY[\"EPSG\",\"9122\"]],AUTHORITY[\"EPSG\",\"4121\"]]," +
            "PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\",24]," +
            "PARAMETER[\"scale_factor\",0.9996],PARAMETER[\"false_easting\",500000],PARAMETER[\"false_northing\",0]," +
            "UNIT[\"metre\",1,AUTHORITY[\"EPSG\",\"9001\"]],AXIS[\"Easting\",EAST],AXIS[\"Northing\",NORTH],AUTHORITY[\"EPSG\",\"2100\"]]");
    }
}
