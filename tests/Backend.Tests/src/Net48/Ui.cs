using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>One UI thread with a message loop, shared by the tests that drive the bridge client's form.</summary>
    static class Ui
    {
        /// <summary>
        /// A control whose handle lives on the UI thread; Invoke through it runs code there.
        /// </summary>
        static readonly Control marshal;

        static Ui()
        {
            var ready = new ManualResetEventSlim();
            Control control = null;
            var thread = new Thread(() =>
            {
                control = new Control();
                // Reading Handle creates the window on this thread, which Invoke and BeginInvoke
                // need.
                _ = control.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            // WinForms requires a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Blocks until the control exists, so marshal is never null.
            ready.Wait();
            marshal = control;
        }

        public static T Run<T>(Func<T> func) => (T)marshal.Invoke(func);

        public static void Run(Action action) => marshal.Invoke(action);

        /// <summary>Runs an action that may open a modal message box, without waiting for it.</summary>
        public static void Post(Action action) => marshal.BeginInvoke(action);

        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            // The condition runs on the UI thread and is polled every 100 ms until the deadline.
            for (var end = DateTime.Now.AddSeconds(seconds); !Run(condition); Thread.Sleep(100))
                Assert.True(DateTime.Now < end, "timed out");
        }

        /// <summary>
        /// Reads a non-public instance field by reflection.
        /// </summary>
        public static T Get<T>(object owner, string field) =>
            (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>The texts of the tray balloons that are showing.</summary>
        public static string[] Balloons() =>
            Run(() => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "BalloonWindow").Select(f => f.Text).ToArray());

        /// <summary>Waits for a message box, closes it and returns its text.</summary>
        public static string CloseMessageBox()
        {
            string text = null;
            WaitFor(() =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                text = box == null ? null : Get<string>(box, "msgbox_text");
                // Closed within the same UI call that found it, so the next wait cannot see it
                // again.
                box?.Close();
                return box != null;
            });
            return text;
        }

        public static string Repo(string path)
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder to the folder that holds Backend.slnx.
            while (!File.Exists(Path.Combine(dir, "Backend.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return Path.Combine(dir, path);
        }

        public static Process Start(string script, params string[] args)
        {
            var info = new ProcessStartInfo("bash", "\"" + Repo(script) + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            { UseShellExecute = false, RedirectStandardOutput = true };
            return Process.Start(info);
        }
    }
}
