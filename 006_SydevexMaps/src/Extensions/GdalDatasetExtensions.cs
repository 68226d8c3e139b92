using GeoAPI.Geometries;

using NetTopologySuite.Geometries;

using OSGeo.GDAL;

using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Sydevex.Maps.Extensions
{
    public static class GdalDatasetExtensions
    { 

        public enum WolrdFileExtensions
        {
            tfw, //tif
            jgw, //jpg
            eww, //ecw
            gfw, //gif
            j2w, //jp2
            pgw, //png
            bpw //bmp
        }

        /// <summary>
        /// Return the minX, minY, maxX, maxY of the image.
        /// </summary>
        /// <returns></returns>  
        public static Envelope Envelope(this Dataset image)
        {
            double[] affinetransform = new double[6];
            image.GetGeoTransform(affinetransform);
            double minX = affinetransform[0];
            double maxY = affinetransform[3];
            // Assumes a north-up image with no rotation terms; the sixth value is negative, so
            // minY lies below maxY.
            double maxX = minX + affinetransform[1] * image.RasterXSize;
            double minY = maxY + affinetransform[5] * image.RasterYSize;
            return new Envelope(minX, maxX, minY, maxY);
        }

        /// <summary>
        /// Returns the cell size of the x dimension of the image.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static double CellSizeX(this Dataset image)
        {
            // However, if the affine transform contains rotation parameters, then both sizes may be non-square.In a north-up image, 
            // the horizontal size will always be the first affine transform value, and the vertical size the sixth(with a sign change).

            double[] affinetransform = new double[6];
            image.GetGeoTransform(affinetransform);
            double cellsizex = affinetransform[1];
            return cellsizex;
        }

        /// <summary>
        /// Returns the cell size of the y dimension of the image.
        /// Sixth affine transform value is expected to be negative.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static double CellSizeY(this Dataset image)
        {
            double[] affinetransform = new double[6];
            image.GetGeoTransform(affinetransform);
            double cellsizey = affinetransform[5];
            return cellsizey;
        }
        /// <summary>
        /// Gets the double value of a specific coordinate from a specific band.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="bandindex">the index of the band to get the value from. 1-based index</param>
        /// <param name="coordinate"></param>
        /// <returns></returns>
        public static double? GetDoubleValue(this Dataset image, int bandindex, Coordinate coordinate)
        {
            Envelope imgenvelope = image.Envelope();
            double dx = image.CellSizeX();
            double dy = image.CellSizeY(); //a negative value expected

            if (imgenvelope.Intersects(coordinate))
            {
                // dy is negative, so a point 25 m below the top with dy = -10 gives row 2; a point
                // on the bottom or right edge takes the last row or column.
                int yspan = Math.Min((int)Math.Floor((coordinate.Y - imgenvelope.MaxY) / dy), image.RasterYSize - 1);
                // With dx = 10, x offset 25 gives column 2 and a point on the left edge column 0.
                int xspan = Math.Min((int)Math.Floor((coordinate.X - imgenvelope.MinX) / dx), image.RasterXSize - 1);

                double[] values = new double[1];
                // Reads one cell as double; bandindex is 1-based.
                image.GetRasterBand(bandindex).ReadRaster(xspan, yspan, 1, 1, values, 1, 1, 0, 0);
                return values[0];
            }

            return null;
        }

        public static ILineString GetSection(this Dataset image, ILineString lineString)
        {
            // Segments of the section are joined end to end, so gaps with no data vanish from the
            // result.
            List<ILineString> profile = Grids.SimpleValueGrid.FromGdalDataset(image, lineString.EnvelopeInternal).GetSection(lineString);
            List<Coordinate> coordinates = new List<Coordinate>();
            for(int i=0; i<profile.Count; i++)
            {
                coordinates.AddRange(profile[i].Coordinates);
            }
            return new LineString(coordinates.ToArray());
        }

        public static void SaveWorldFile(string imagefilename, double[] affinetransform)
        {
            if (affinetransform.Length != 6)
            {
                throw new Exception("affine array must have size of 6");
            }

            string dir = Path.GetDirectoryName(imagefilename);
            string image = Path.GetFileNameWithoutExtension(imagefilename);
            WolrdFileExtensions fileext = WolrdFileExtension(imagefilename);

            // Side file name follows the image extension, e.g. map.tif gives map.tfw.
            using (StreamWriter sr = new StreamWriter(Path.Combine(dir, image + "." + fileext)))
            {
                for (int i = 0; i < affinetransform.Length; i++)
                {
                    // Invariant culture keeps a dot as decimal separator whatever the system
                    // locale.
                    sr.WriteLine(affinetransform[i].ToString(CultureInfo.InvariantCulture));
                }
                sr.Close();
            }
        }
        public static ImageFormat GetImageFormatByExtension(string filename)
        {
            string ext = Path.GetExtension(filename).Replace(".", "").ToLower();
            switch (ext)
            {
                case "jpg":
                    return ImageFormat.Jpeg;

                case "png":
                    return ImageFormat.Png;

                case "bmp":
                    return ImageFormat.Bmp;

                case "ecw":
                    //not implemented
                    throw new NotImplementedException();

                case "tif":
                    return ImageFormat.Tiff;

                case "jp2":
                    //not implemented
                    throw new NotImplementedException();

                case "gif":
                    return ImageFormat.Gif;

                default:
                    //in its default case, just throw a NotImplementedException
                    throw new NotImplementedException();
            }
        }
        private static WolrdFileExtensions WolrdFileExtension(string  filename)
        {
            string ext = Path.GetExtension(filename).Replace(".", "").ToLower();
            switch (ext)
            {
                case "jpg":
                    return WolrdFileExtensions.jgw;

                case "png":
                    return WolrdFileExtensions.pgw;

                case "bmp":
                    return WolrdFileExtensions.bpw;

                case "ecw":
                    return WolrdFileExtensions.eww;

                case "tif":
                    return WolrdFileExtensions.tfw;

                case "jp2":
                    return WolrdFileExtensions.j2w;

                case "gif":
                    return WolrdFileExtensions.gfw;

                default:
                    //in its default case, just throw a NotImplementedException
                    throw new NotImplementedException();
            }
        }
    }
}
