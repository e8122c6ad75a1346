using System;
using System.IO;
using System.Windows.Forms;
using Alravia.Operation.Client.BridgeClient;
using QRCoder;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Each test runs a new form in a new working folder.</summary>
    public abstract class FormTests : IDisposable
    {
        /// <summary>
        /// 32 hex digits, the only form the client stub's CheckApiHash accepts.
        /// </summary>
        protected const string ApiHash = "0123456789abcdef0123456789abcdef";
        /// <summary>
        /// Each test gets its own temporary folder, so session files never carry over between
        /// tests.
        /// </summary>
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "bridge-" + Guid.NewGuid().ToString("N"), "client");
        private protected MainUI form;

        protected FormTests()
        {
            Directory.CreateDirectory(dir);
            // Files written with relative paths land in this test's folder.
            Environment.CurrentDirectory = dir;
            // Clears a static configuration left by an earlier test in the same process.
            Configuration.Instance = null;
        }

        public virtual void Dispose() => Ui.Run(() => form?.Close());

        /// <summary>Opens a new form; without waiting, a message box that its start shows may stay open.</summary>
        protected void Open(bool wait = true)
        {
            Action open = () => { form = new MainUI(); form.Show(); };
            if (wait)
                Ui.Run(open);
            else
                Ui.Post(open);
        }

        protected T Get<T>(string field) => Ui.Get<T>(form, field);

        /// <summary>
        /// The click is posted rather than run, because it may open a modal message box that would
        /// block Ui.Run.
        /// </summary>
        protected void Login(string apiId, string apiHash) => Ui.Post(() =>
        {
            Get<TextBox>("txtApiId").Text = apiId;
            Get<TextBox>("txtApiHash").Text = apiHash;
            Get<Button>("btnLogin").PerformClick();
        });
    }

    public class BridgeClientTests : FormTests
    {
        [Fact]
        public void QrLoginShowsTheLoginCodeThenSignsIn()
        {
            Open();
            int height = Ui.Run(() => form.Height);
            Login("12345", ApiHash);
            Ui.Run(() =>
            {
                Assert.True(form.Height > height);
                using (var generator = new QRCodeGenerator())
                using (var data = generator.CreateQrCode("tg://login?token=" + new string('A', 43), QRCodeGenerator.ECCLevel.Q))
                using (var png = new MemoryStream(new PngByteQRCode(data).GetGraphic(20)))
                    Assert.Equal(System.Drawing.Image.FromStream(png).Size, Get<PictureBox>("QRBox").Image.Size);
            });
            Ui.WaitFor(() => Get<Button>("btnLogin").Text == "Telegram logged in");
            // The stub signs in the OS account, so the balloon names Environment.UserName.
            Assert.Contains("Telegram logged in as [" + Environment.UserName + "]", Ui.Balloons());
            Assert.Equal(height, Ui.Run(() => form.Height));
        }

        [Fact]
        public void LoginRefusesMissingOrRejectedApiValues()
        {
            Open();
            Login("", ApiHash);
            Assert.Equal("Please fill api_id", Ui.CloseMessageBox());
            Login("12345", "");
            Assert.Equal("Please fill api_hash", Ui.CloseMessageBox());
            int height = Ui.Run(() => form.Height);
            // A hash that is not 32 hex digits is refused. The button is then enabled again and
            // the form keeps its height.
            Login("12345", "not-a-hash");
            Ui.WaitFor(() => Get<Button>("btnLogin").Enabled && form.Height == height);
            Assert.NotEqual("Telegram logged in", Ui.Run(() => Get<Button>("btnLogin").Text));
        }

        [Fact]
        public void MinimisingHidesToTheTrayAndDoubleClickRestores()
        {
            Open();
            Ui.Run(() => form.WindowState = FormWindowState.Minimized);
            Ui.WaitFor(() => !form.Visible);
            Assert.Contains("AO Server Windows is hidden", Ui.Balloons());
            // NotifyIcon has no public way to raise a double click, so its protected OnDoubleClick
            // is called through reflection.
            Ui.Run(() => typeof(NotifyIcon).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(Get<NotifyIcon>("tray"), new object[] { EventArgs.Empty }));
            Ui.WaitFor(() => form.Visible && form.WindowState == FormWindowState.Normal);
        }

        [Fact]
        public void LogLinesShowInTheLogBox()
        {
            Open();
            // Lines logged by the client library must reach the log box.
            WTelegram.Helpers.Log(2, "a line from the client library");
            Ui.WaitFor(() => Get<TextBox>("txtLog").Text.Contains("a line from the client library"));
            int height = Ui.Run(() => form.Height);
            Ui.Run(() => Get<CheckBox>("chkShowLog").Checked = true);
            // When shown, the log box moves to the front of the z-order (index 0). When hidden, it
            // moves to the back.
            Ui.Run(() => Assert.Equal(0, form.Controls.GetChildIndex(Get<TextBox>("txtLog"))));
            Ui.WaitFor(() => form.Height > height);
            Ui.Run(() => Get<CheckBox>("chkShowLog").Checked = false);
            Ui.Run(() => Assert.Equal(form.Controls.Count - 1, form.Controls.GetChildIndex(Get<TextBox>("txtLog"))));
        }
    }
}
