// Stand-in for SharpMap's feature data (SharpMap.Data), which is not served: a DataTable whose rows
// carry a geometry.
using System.Data;
using System.Linq;
using NetTopologySuite.Geometries;

namespace SharpMap.Data
{
    public class FeatureDataTable : DataTable
    {
        public int Count => Rows.Count;

        public FeatureDataRow this[int index] => (FeatureDataRow)Rows[index];

        public new FeatureDataRow NewRow() => (FeatureDataRow)base.NewRow();

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new FeatureDataRow(builder);

        protected override System.Type GetRowType() => typeof(FeatureDataRow);
    }

    public class FeatureDataRow : DataRow
    {
        internal FeatureDataRow(DataRowBuilder builder) : base(builder)
        {
        }

        public Geometry Geometry { get; set; }
    }

    public class FeatureDataSet : DataSet
    {
        /// <summary>
        /// A fresh array each read, unlike SharpMap's table collection; tables cannot be added
        /// through it.
        /// </summary>
        public new FeatureDataTable[] Tables => base.Tables.Cast<FeatureDataTable>().ToArray();
    }
}
