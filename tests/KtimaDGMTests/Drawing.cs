/*
 * Gives each test a new Document as the active one, fills it with polylines, texts and other
 * entities on named layers, and reads back what a layer holds after a command has run. Commands
 * read their answers from standard input and write to standard output. Run therefore swaps both
 * console streams for strings around the call and hands back the captured text.
 */
using System;
using System.IO;
using System.Linq;
using Gssoft.Gscad.ApplicationServices;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.Geometry;
using KtimaDGM;

namespace Tests.KtimaDGMTests
{
    /// <summary>
    /// Builds stand-in drawings, makes them active and runs commands as the host does.
    /// </summary>
    internal static class Drawing
    {
        public static void New()
        {
            Application.DocumentManager.MdiActiveDocument = new Document();
        }

        public static ObjectId Add(Entity entity, string layer)
        {
            entity.Layer = layer;
            return Active.AppendEntity(entity);
        }

        /// <summary>
        /// Takes flat x, y pairs: Polyline(true, 0, 0, 10, 0, 10, 10) gives a closed triangle
        /// through (0, 0), (10, 0) and (10, 10). An odd last value is dropped by the integer
        /// division.
        /// </summary>
        public static Polyline Polyline(bool closed, params double[] xy)
        {
            var polyline = new Polyline { Closed = closed };
            for (int i = 0; i < xy.Length / 2; i++)
            {
                polyline.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
            }
            return polyline;
        }

        public static DBText Text(string text, double x, double y) => new DBText { TextString = text, Position = new Point3d(x, y, 0) };

        public static Entity[] EntitiesOn(string layer)
        {
            var blockTable = (BlockTable)Active.Database.BlockTableId.GetObject(OpenMode.ForRead);
            // Erased entities are opened as well, through the true argument, and then filtered
            // out, so an entity that a check has erased no longer counts on its layer.
            return ((BlockTableRecord)blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead))
                .Select(id => (Entity)id.GetObject(OpenMode.ForRead, true)).Where(e => e.Layer == layer && !e.IsErased).ToArray();
        }

        /// <summary>
        /// Runs a command with its answers typed on the command line and returns what it wrote.
        /// </summary>
        public static string Run(Action command, params string[] answers)
        {
            var output = new StringWriter();
            var (oldIn, oldOut) = (Console.In, Console.Out);
            // Each answer becomes one line of input, read in the order given.
            Console.SetIn(new StringReader(string.Join("\n", answers)));
            Console.SetOut(output);
            try
            {
                command();
            }
            finally
            {
                // Restored in finally, so a command that throws does not leave later tests reading
                // from and writing to these strings.
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }
    }
}
