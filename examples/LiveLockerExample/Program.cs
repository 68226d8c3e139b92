using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CoreLiveLockerUIClient.AppCode;
using CoreServiceDTO.Contracts;

// LiveLocker keys this application's offline time file by its GuidAttribute.
[assembly: Guid("b6a0d2c4-51e3-4f7a-9c2e-7d8f1a3b5c60")]

namespace LiveLockerExample
{
    /// <summary>
    /// Asks the licence server whether this application may run, as a licensed program does at
    /// its start, and prints the answer.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // No one is at the screen to answer the licence dialog and messages: close each one.
            var timer = new Timer { Interval = 1000 };
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(f => { Console.WriteLine("(" + f.GetType().Name + " \"" + f.Text + "\" closed)"); f.Close(); });
            timer.Start();

            var info = new RestApiClientInfo { AppNameId = 1, AppVer = 1, IssuerId = 1, VatId = "099999999", Sn = "EXAMPLE-0001" };
            var locker = new LiveLocker(info, Assembly.GetExecutingAssembly(), null);
            Console.WriteLine(locker.AssemblyDetails() + ", connected to the licence server: " + locker.ConnectionEstablished);
            Console.WriteLine("UnlockApplication: " + locker.UnlockApplication());
        }
    }
}
