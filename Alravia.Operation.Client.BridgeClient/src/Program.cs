namespace Alravia.Operation.Client.BridgeClient
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // These settings must be applied before the first form is created, or they have no
            // effect on it.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new MainUI());
        }
    }
}
