// Stand-in for GstarCAD's drawing database (Gssoft.Gscad.DatabaseServices): objects live in the
// database as soon as they are added; transactions and opening modes only mark where the plug-in
// works, as in the real API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Gssoft.Gscad.Colors;
using Gssoft.Gscad.Geometry;
using Gssoft.Gscad.GraphicsInterface;
using Gssoft.Gscad.Runtime;

namespace Gssoft.Gscad.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
        ForNotify = 2
    }

    public enum DxfCode
    {
        LayerName = 8
    }

    public enum LineWeight
    {
        ByLayer = -1,
        LineWeight100 = 100
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }

        public object Value { get; }
    }

    public struct ObjectId
    {
        internal ObjectId(DBObject dbObject)
        {
            Object = dbObject;
        }

        internal DBObject Object { get; }

        public bool IsNull => Object == null;

        public RXClass ObjectClass => Object.GetRXClass();

        /// <summary>
        /// This stub opens the object even with no transaction started, unlike the real
        /// ObjectId.GetObject, which works through the top transaction and fails without one.
        /// </summary>
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);

        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            if (Object.IsErased && !openErased)
            {
                throw new InvalidOperationException("eWasErased");
            }
            return Object;
        }
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; }

        public Point3d MaxPoint { get; }

        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            return new Extents3d(new Point3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)), new Point3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
        }
    }

    public class Database
    {
        public Database()
        {
            TransactionManager = new TransactionManager();
            var blockTable = new BlockTable();
            blockTable.Records[BlockTableRecord.ModelSpace] = Add(new BlockTableRecord());
            BlockTableId = Add(blockTable);
            var layerTable = new LayerTable();
            LayerTableId = Add(layerTable);
            layerTable.Add(new LayerTableRecord { Name = "0" });
        }

        public TransactionManager TransactionManager { get; }

        public ObjectId BlockTableId { get; }

        public ObjectId LayerTableId { get; }

        internal ObjectId Add(DBObject dbObject)
        {
            dbObject.Database = this;
            dbObject.ObjectId = new ObjectId(dbObject);
            return dbObject.ObjectId;
        }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);

        /// <summary>
        /// Does nothing in this stub. Objects already belong to the database once appended or
        /// added.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        /// <summary>
        /// A no-op here. In the real API, Commit makes the transaction's changes permanent.
        /// </summary>
        public void Commit()
        {
        }

        /// <summary>
        /// Disposing does nothing here. In the real API, disposing an uncommitted transaction
        /// aborts its changes, while in this stub nothing is undone.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public abstract class DBObject : Drawable
    {
        public ObjectId ObjectId { get; internal set; }

        public Database Database { get; internal set; }

        public bool IsErased { get; private set; }

        public Drawable Drawable => this;

        public void Erase(bool erasing)
        {
            IsErased = erasing;
        }
    }

    public class BlockTable : DBObject, IEnumerable<ObjectId>
    {
        internal Dictionary<string, ObjectId> Records { get; } = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public ObjectId this[string name] => Records[name];

        internal override string ClassName => "AcDbBlockTable";

        public IEnumerator<ObjectId> GetEnumerator() => Records.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";

        private readonly List<ObjectId> _entities = new List<ObjectId>();

        internal override string ClassName => "AcDbBlockTableRecord";

        public ObjectId AppendEntity(Entity entity)
        {
            var id = Database.Add(entity);
            _entities.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => _entities.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LayerTable : DBObject, IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> _layers = new List<ObjectId>();

        internal override string ClassName => "AcDbLayerTable";

        public bool Has(string name) => _layers.Any(id => string.Equals(((LayerTableRecord)id.Object).Name, name, StringComparison.OrdinalIgnoreCase));

        public ObjectId Add(LayerTableRecord layer)
        {
            var id = Database.Add(layer);
            _layers.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => _layers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LayerTableRecord : DBObject
    {
        public string Name { get; set; }

        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);

        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;

        internal override string ClassName => "AcDbLayerTableRecord";
    }

    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "0";

        public abstract Extents3d GeometricExtents { get; }

        /// <summary>
        /// A copy that is not in any database.
        /// </summary>
        public virtual object Clone()
        {
            var clone = (Entity)MemberwiseClone();
            clone.ObjectId = default(ObjectId);
            clone.Database = null;
            return clone;
        }

        /// <summary>
        /// Only the layer is reset here. The real method also takes colour, linetype and the other
        /// defaults from the database.
        /// </summary>
        public void SetDatabaseDefaults()
        {
            Layer = "0";
        }
    }

    public class Polyline : Entity
    {
        private List<Point2d> _vertices = new List<Point2d>();

        public bool Closed { get; set; }

        public double ConstantWidth { get; set; }

        public int NumberOfVertices => _vertices.Count;

        internal override string ClassName => "AcDbPolyline";

        /// <summary>
        /// The bulge and widths are ignored here, whereas the real Polyline stores them per vertex.
        /// As a result, extents and clones in this stub treat every segment as straight.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            _vertices.Insert(index, pt);
        }

        public Point2d GetPoint2dAt(int index) => _vertices[index];

        public override Extents3d GeometricExtents => Extents3d.Of(_vertices.Select(v => new Point3d(v.X, v.Y, 0)));

        public override object Clone()
        {
            var clone = (Polyline)base.Clone();
            clone._vertices = new List<Point2d>(_vertices);
            return clone;
        }
    }

    public class Line : Entity
    {
        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }

        internal override string ClassName => "AcDbLine";

        public override Extents3d GeometricExtents => Extents3d.Of(new[] { StartPoint, EndPoint });
    }

    public class DBPoint : Entity
    {
        public DBPoint()
        {
        }

        public DBPoint(Point3d position)
        {
            Position = position;
        }

        public Point3d Position { get; set; }

        internal override string ClassName => "AcDbPoint";

        public override Extents3d GeometricExtents => new Extents3d(Position, Position);
    }

    public class Circle : Entity
    {
        public Point3d Center { get; set; }

        public double Radius { get; set; }

        internal override string ClassName => "AcDbCircle";

        public override Extents3d GeometricExtents => new Extents3d(new Point3d(Center.X - Radius, Center.Y - Radius, Center.Z), new Point3d(Center.X + Radius, Center.Y + Radius, Center.Z));
    }

    /// <summary>
    /// A hatch without boundaries: the stand-in keeps no pattern geometry.
    /// </summary>
    public class Hatch : Entity
    {
        internal override string ClassName => "AcDbHatch";

        public override Extents3d GeometricExtents => new Extents3d(new Point3d(), new Point3d());
    }

    public class DBText : Entity
    {
        public Point3d Position { get; set; }

        public string TextString { get; set; } = "";

        public double Height { get; set; } = 2.5;

        internal override string ClassName => "AcDbText";

        /// <summary>
        /// No font is rendered: each character is taken as wide as the text is high.
        /// </summary>
        public override Extents3d GeometricExtents => new Extents3d(Position, new Point3d(Position.X + Height * TextString.Length, Position.Y + Height, Position.Z));
    }

    public class MText : Entity
    {
        public Point3d Location { get; set; }

        /// <summary>
        /// The text with its formatting codes, e.g. {\fArial;Κ1}\P.
        /// </summary>
        public string Contents { get; set; } = "";

        /// <summary>
        /// The text without formatting codes; a paragraph break becomes a space.
        /// </summary>
        public string Text => Regex.Replace(Regex.Replace(Contents, @"\\P", " "), @"\\[A-OQ-Za-z][^;]*;|[{}]", "");

        public double TextHeight { get; set; } = 2.5;

        internal override string ClassName => "AcDbMText";

        public override Extents3d GeometricExtents => new Extents3d(Location, new Point3d(Location.X + TextHeight * Text.Length, Location.Y + TextHeight, Location.Z));
    }
}
