using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LordeNix;

namespace LordeNixExample
{
    /// <summary>
    /// Installs the menu it ships with CadMenuInstaller, with a client type that plays the CAD's
    /// part, and prints where the files went.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            const string product = "LordeNixExample";
            var menu = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Menu");
            var support = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), product, "Support")).FullName;
            Gssoft.CadApplicationBase.Variables["ACADVER"] = "24.1s";
            Gssoft.CadApplicationBase.Variables["ACADPREFIX"] = support;

            // No one is at the screen to answer the installer's message boxes: close each one.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(f => { Console.WriteLine("(message box closed)"); f.Close(); });
            timer.Start();

            var installer = new CadMenuInstaller(typeof(Gssoft.CadApplication), product, new FileInfo(Path.Combine(menu, product + ".cuix")),
                new List<FileInfo> { new FileInfo(Path.Combine(menu, product + ".lin")) }, "Gstarcad");
            installer.InstallMenus();
            installer.InstallFilesToSupport();

            var list = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), product + ".txt");
            Console.WriteLine("Recorded in " + list + ":");
            File.ReadAllLines(list).ToList().ForEach(l => Console.WriteLine("  " + l));
            Console.WriteLine("Support folder " + support + ":");
            Directory.GetFiles(support).ToList().ForEach(f => Console.WriteLine("  " + Path.GetFileName(f)));
        }
    }

    namespace Gssoft
    {
        /// <summary>
        /// The CAD's system variables, read from the base type as on a CAD newer than release 18.2.
        /// </summary>
        public class CadApplicationBase
        {
            public static Dictionary<string, string> Variables = new Dictionary<string, string>();

            public static object GetSystemVariable(string name) => Variables[name];
        }

        public class CadApplication : CadApplicationBase
        {
            public static void LoadPartialMenu(string path) => Console.WriteLine("CAD: partial menu loaded from " + path);

            public static void UnloadPartialMenu(string path) => Console.WriteLine("CAD: partial menu unloaded: " + path);
        }
    }
}
