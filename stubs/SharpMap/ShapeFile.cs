// Stand-in for SharpMap's shapefile provider (SharpMap.Data.Providers.ShapeFile), which is not
// served: it reads the .shp and .dbf through NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Data;
using System.Text;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;

namespace SharpMap.Data.Providers
{
    public class ShapeFile : IDisposable
    {
        private ShapefileReader _reader;

        public ShapeFile(string filename)
        {
            Filename = filename;
        }

        public string Filename { get; }

        /// <summary>
        /// The encoding of the .dbf texts; when null the reader takes it from the .cpg file.
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// When true a feature must intersect the query box itself, not only by its envelope.
        /// </summary>
        public bool DoTrueIntersectionQuery { get; set; }

        public void Open()
        {
            _reader = NetTopologySuite.IO.Esri.Shapefile.OpenRead(Filename, new ShapefileReaderOptions { Encoding = Encoding });
        }

        public void Close()
        {
            _reader?.Dispose();
            _reader = null;
        }

        /// <summary>
        /// Adds to the data set one table with the attributes and geometries of the features that
        /// intersect the box.
        /// </summary>
        public void ExecuteIntersectionQuery(Envelope box, FeatureDataSet ds)
        {
            var table = new FeatureDataTable();
            foreach (var field in _reader.Fields)
            {
                table.Columns.Add(field.Name, ValueType(field));
            }

            var boxGeometry = new GeometryFactory().ToGeometry(box);
            while (_reader.Read())
            {
                var geometry = _reader.Geometry;
                var envelope = geometry.EnvelopeInternal;
                if (!box.Intersects(envelope) || (DoTrueIntersectionQuery && !box.Covers(envelope) && !boxGeometry.Intersects(geometry)))
                {
                    continue;
                }
                var row = table.NewRow();
                foreach (var field in _reader.Fields)
                {
                    row[field.Name] = field.Value ?? DBNull.Value;
                }
                row.Geometry = geometry;
                table.Rows.Add(row);
            }
            ((DataSet)ds).Tables.Add(table);
        }

        private static Type ValueType(DbfField field)
        {
            switch (field)
            {
                case DbfNumericInt32Field _: return typeof(int);
                case DbfNumericInt64Field _: return typeof(long);
                case DbfNumericDecimalField _: return typeof(decimal);
                case DbfNumericDoubleField _: return typeof(double);
                case DbfFloatField _: return typeof(double);
                case DbfDateField _: return typeof(DateTime);
                case DbfLogicalField _: return typeof(bool);
                default: return typeof(string);
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
