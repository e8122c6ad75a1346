using System;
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
        static Control marshal;

        static Ui()
        {
            var ready = new ManualResetEventSlim();
            Control control = null;
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                _ = control.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            marshal = control;
        }

        public static T Run<T>(Func<T> func) => (T)marshal.Invoke(func);

        public static void Run(Action action) => marshal.Invoke(action);

        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !Run(condition); Thread.Sleep(100))
                Assert.True(DateTime.Now < end, "timed out");
        }

        public static T Get<T>(object owner, string field) =>
            (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }
}
