using System;
using System.Collections.Generic;
using GeoAPI.Geometries;
using NetTopologySuite.Geometries;
using OSGeo.GDAL;

namespace Sydevex.Maps.Grids
{
    /// <summary>
    /// The cells of a raster band under an envelope, NaN where the raster has no data.
    /// </summary>
    public class SimpleValueGrid
    {
        private readonly double _minX;
        private readonly double _maxY;
        private readonly double _cellSizeX;
        private readonly double _cellSizeY;
        private readonly double[,] _values;

        private SimpleValueGrid(double minX, double maxY, double cellSizeX, double cellSizeY, double[,] values)
        {
            _minX = minX;
            _maxY = maxY;
            _cellSizeX = cellSizeX;
            _cellSizeY = cellSizeY;
            _values = values;
        }

        /// <summary>
        /// Reads the cells of the first band under the envelope; the sixth value of the geo
        /// transform, the cell height, is negative for a north-up image.
        /// </summary>
        public static SimpleValueGrid FromGdalDataset(Dataset dataset, Envelope envelope)
        {
            double[] transform = new double[6];
            dataset.GetGeoTransform(transform);
            int firstColumn = Math.Max(0, (int)Math.Floor((envelope.MinX - transform[0]) / transform[1]));
            int lastColumn = Math.Min(dataset.RasterXSize - 1, (int)Math.Floor((envelope.MaxX - transform[0]) / transform[1]));
            int firstRow = Math.Max(0, (int)Math.Floor((envelope.MaxY - transform[3]) / transform[5]));
            int lastRow = Math.Min(dataset.RasterYSize - 1, (int)Math.Floor((envelope.MinY - transform[3]) / transform[5]));
            int columns = Math.Max(0, lastColumn - firstColumn + 1);
            int rows = Math.Max(0, lastRow - firstRow + 1);

            var values = new double[rows, columns];
            if (rows > 0 && columns > 0)
            {
                var band = dataset.GetRasterBand(1);
                var buffer = new double[rows * columns];
                band.ReadRaster(firstColumn, firstRow, columns, rows, buffer, columns, rows, 0, 0);
                band.GetNoDataValue(out double noData, out int hasNoData);
                for (int row = 0; row < rows; row++)
                {
                    for (int column = 0; column < columns; column++)
                    {
                        var value = buffer[row * columns + column];
                        values[row, column] = hasNoData != 0 && value == noData ? double.NaN : value;
                    }
                }
            }
            return new SimpleValueGrid(transform[0] + firstColumn * transform[1], transform[3] + firstRow * transform[5], transform[1], transform[5], values);
        }

        /// <summary>
        /// The value of the cell under the coordinate, NaN outside the grid or where there is no data.
        /// </summary>
        public double GetValue(Coordinate coordinate)
        {
            int column = (int)Math.Floor((coordinate.X - _minX) / _cellSizeX);
            int row = (int)Math.Floor((coordinate.Y - _maxY) / _cellSizeY);
            if (row < 0 || column < 0 || row >= _values.GetLength(0) || column >= _values.GetLength(1))
            {
                return double.NaN;
            }
            return _values[row, column];
        }

        /// <summary>
        /// Samples the line at its vertices and at steps of one cell between them, each point's Z
        /// the value of its cell, and returns the parts where there is data (two points at least).
        /// </summary>
        public List<ILineString> GetSection(ILineString lineString)
        {
            double step = Math.Min(Math.Abs(_cellSizeX), Math.Abs(_cellSizeY));
            var samples = new List<Coordinate>();
            var vertices = lineString.Coordinates;
            for (int i = 1; i < vertices.Length; i++)
            {
                int parts = Math.Max(1, (int)Math.Ceiling(vertices[i - 1].Distance(vertices[i]) / step));
                for (int k = 0; k < parts; k++)
                {
                    double f = (double)k / parts;
                    samples.Add(new Coordinate(vertices[i - 1].X + f * (vertices[i].X - vertices[i - 1].X), vertices[i - 1].Y + f * (vertices[i].Y - vertices[i - 1].Y)));
                }
            }
            if (vertices.Length > 0)
            {
                samples.Add(new Coordinate(vertices[vertices.Length - 1].X, vertices[vertices.Length - 1].Y));
            }

            var sections = new List<ILineString>();
            var part = new List<Coordinate>();
            for (int i = 0; i < samples.Count; i++)
            {
                double z = GetValue(samples[i]);
                if (!double.IsNaN(z))
                {
                    part.Add(new CoordinateZ(samples[i].X, samples[i].Y, z));
                }
                if (double.IsNaN(z) || i == samples.Count - 1)
                {
                    if (part.Count > 1)
                    {
                        sections.Add(new LineString(part.ToArray()));
                    }
                    part = new List<Coordinate>();
                }
            }
            return sections;
        }
    }
}
