using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Alravia.Operation.Client.BridgeClient;
using Xunit;
using Xunit.Abstractions;

namespace Backend.Tests
{
    public class BridgeClientTests : IDisposable
    {
        const string ApiHash = "0123456789abcdef0123456789abcdef";
        readonly ITestOutputHelper output;
        MainUI form;

        public BridgeClientTests(ITestOutputHelper output)
        {
            this.output = output;
            var dir = Path.Combine(Path.GetTempPath(), "bridge-" + Guid.NewGuid().ToString("N"), "client");
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose() => Ui.Run(() => form?.Close());

        MainUI Open() => form = Ui.Run(() => { var f = new MainUI(); f.Show(); return f; });

        T Get<T>(string field) => Ui.Get<T>(form, field);

        [Fact]
        public void QrLogin()
        {
            Open();
            int height = Ui.Run(() => form.Height);
            Ui.Run(() =>
            {
                Get<TextBox>("txtApiId").Text = "12345";
                Get<TextBox>("txtApiHash").Text = ApiHash;
                Get<Button>("btnLogin").PerformClick();
                Assert.True(form.Height > height);
                Assert.NotNull(Get<PictureBox>("QRBox").Image);
            });
            Ui.WaitFor(() => Get<Button>("btnLogin").Text == "Telegram logged in");
            Ui.Run(() =>
            {
                foreach (Form f in Application.OpenForms)
                    output.WriteLine(f.GetType() + " [" + f.Text + "] " + f.Visible);
            });
            Assert.Equal(height, Ui.Run(() => form.Height));
        }
    }
}
