// Stand-in for GstarCAD (Gssoft.Gscad), the CAD system that hosts the KtimaDGM plug-in, which is
// not rebuilt: an in-memory drawing with the members the plug-in calls. The command line is the
// console: prompts read standard input, messages go to standard output.
using System;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;

namespace Gssoft.Gscad.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }

    public class DocumentCollection
    {
        /// <summary>
        /// The drawing the commands work on; the host (or a test) makes a document active.
        /// </summary>
        public Document MdiActiveDocument { get; set; }
    }

    public class Document
    {
        public Document()
        {
            Database = new Database();
            Editor = new Editor(this);
        }

        public Database Database { get; }

        public Editor Editor { get; }

        public DocumentLock LockDocument() => new DocumentLock();
    }

    public sealed class DocumentLock : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Gssoft.Gscad.Runtime
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    public class RXClass
    {
        internal RXClass(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The class's DXF name, e.g. AcDbPolyline.
        /// </summary>
        public string Name { get; }
    }

    public abstract class RXObject
    {
        public RXClass GetRXClass() => new RXClass(ClassName);

        internal abstract string ClassName { get; }
    }
}

namespace Gssoft.Gscad.GraphicsInterface
{
    public abstract class Drawable : Runtime.RXObject
    {
    }
}

namespace Gssoft.Gscad.Colors
{
    public enum ColorMethod
    {
        ByAci = 195
    }

    public class Color
    {
        private Color(ColorMethod method, short index)
        {
            ColorMethod = method;
            ColorIndex = index;
        }

        public ColorMethod ColorMethod { get; }

        public short ColorIndex { get; }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex) => new Color(colorMethod, colorIndex);
    }
}

namespace Gssoft.Gscad.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }
}
