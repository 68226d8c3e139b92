/*
 * Drives the plug-in without a user. It seeds the active drawing, then starts a UI timer that
 * confirms every dialog a command opens. It maps each CommandMethod name to its method by
 * reflection and invokes the names read line by line until standard input ends. Finally it walks
 * model space directly and prints the class and extents of each entity on a layer beginning with
 * Marksfor, erased ones included.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Gssoft.Gscad.ApplicationServices;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.Geometry;
using Gssoft.Gscad.Runtime;
using KtimaDGM;

namespace KtimaDGMExample
{
    /// <summary>
    /// Plays the host's part for the KtimaDGM plug-in: builds a stand-in drawing, makes it the
    /// active document and runs the commands typed on standard input (a command's name, then its
    /// answers), then lists what the checks marked.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The dialogs the commands open are WinForms forms, which expect a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Gssoft.Gscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument = new Document();
            // Seeds the drawing with an open three-vertex polyline, two closed 10×10 squares and
            // three other entities. The squares overlap in the 5×5 area from 476005,4205005 to
            // 476010,4205010. The point and text "2" lie outside the first square, text "1" lies
            // outside the second, and the open polyline lies apart at x 476030 to 476035.
            Add(Polyline(false, 476030, 4205000, 476035, 4205000, 476035, 4205005));
            Add(Polyline(true, 476000, 4205000, 476010, 4205000, 476010, 4205010, 476000, 4205010));
            Add(Polyline(true, 476005, 4205005, 476015, 4205005, 476015, 4205015, 476005, 4205015));
            Add(new DBPoint(new Point3d(476020, 4205020, 0)));
            Add(new DBText { TextString = "1", Position = new Point3d(476002, 4205002, 0) });
            Add(new DBText { TextString = "2", Position = new Point3d(476012, 4205012, 0) });

            // No one is at the screen: type an elevation in the import settings and press OK.
            var timer = new Timer { Interval = 500 };
            // A WinForms timer ticks only while a message loop runs. The console loop has none, so
            // ticks arrive only while a command's ShowDialog is waiting, and each tick handles
            // every visible form.
            timer.Tick += (s, e) => System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList().ForEach(form =>
            {
                var elevation = form.Controls.Find("txtDefaultElevation", true).FirstOrDefault();
                // Only an empty elevation box is given 100, so a value already shown in the box is
                // kept.
                if (elevation != null && elevation.Text == "") elevation.Text = "100";
                Console.WriteLine($"\n({form.GetType().Name} \"{form.Text.Trim()}\": OK)");
                // A form without an enabled AcceptButton is closed instead of confirmed.
                if (form.AcceptButton is Button ok && ok.Enabled) ok.PerformClick(); else form.Close();
            });
            timer.Start();

            // Names are matched ignoring case, so ktimacheck runs KTIMACHECK. Two methods with the
            // same GlobalName would make ToDictionary throw.
            var commands = typeof(Commands).GetMethods()
                .Where(m => m.GetCustomAttribute<CommandMethodAttribute>() != null)
                .ToDictionary(m => m.GetCustomAttribute<CommandMethodAttribute>().GlobalName, StringComparer.OrdinalIgnoreCase);
            Console.Write("Εντολή: ");
            string name;
            while ((name = Console.ReadLine()) != null)
            {
                // A line naming no command is skipped, and the prompt is shown again.
                if (commands.TryGetValue(name.Trim(), out var command))
                {
                    // A fresh Commands instance is created for each call, since the handlers are
                    // parameterless instance methods.
                    command.Invoke(Activator.CreateInstance(command.DeclaringType), null);
                }
                Console.Write("\nΕντολή: ");
            }

            var blockTable = (BlockTable)Active.Database.BlockTableId.GetObject(OpenMode.ForRead);
            // Passing true opens erased entities too, so marks erased by a command are still
            // listed.
            foreach (var entity in ((BlockTableRecord)blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead))
                .Select(id => (Entity)id.GetObject(OpenMode.ForRead, true)).Where(e => e.Layer.StartsWith("Marksfor")))
            {
                var extents = entity.GeometricExtents;
                Console.WriteLine($"\n{entity.Layer}: {entity.GetRXClass().Name} {extents.MinPoint.X},{extents.MinPoint.Y} - {extents.MaxPoint.X},{extents.MaxPoint.Y}");
            }
        }

        private static void Add(Entity entity)
        {
            // Every seeded entity is put on PARCELS before AppendEntity places it in model space.
            entity.Layer = "PARCELS";
            Active.AppendEntity(entity);
        }

        private static Polyline Polyline(bool closed, params double[] xy)
        {
            var polyline = new Polyline { Closed = closed };
            // Values are read in x,y pairs, so an odd trailing value is ignored: five values give
            // two vertices. Inserting at i keeps the vertices in the given order.
            for (int i = 0; i < xy.Length / 2; i++)
            {
                polyline.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
            }
            return polyline;
        }
    }
}
