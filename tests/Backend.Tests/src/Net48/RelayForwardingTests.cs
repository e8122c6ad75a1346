using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Alravia.Operation.Client.BridgeClient;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Runs the relay stand-in on a chat file that the tests append to, and keeps what it prints.</summary>
    public sealed class Relay : IDisposable
    {
        readonly Process process;
        readonly List<string> lines = new List<string>();
        /// <summary>
        /// A fresh temp file per fixture; tests append chat lines that the relay reads.
        /// </summary>
        public readonly string ChatFile = Path.GetTempFileName();

        public Relay()
        {
            process = Ui.Start("stubs/RelayServer/relay.sh", ChatFile);
            // Data is null when the output closes; it is kept as an empty line.
            process.OutputDataReceived += (s, e) => { lock (lines) lines.Add(e.Data ?? ""); };
            process.BeginOutputReadLine();
            // Waits up to 60 s for the relay to report listening before any test runs.
            for (var end = DateTime.Now.AddSeconds(60); Count("Now listening") == 0; Thread.Sleep(200))
                Assert.True(DateTime.Now < end, "the relay stand-in did not start");
        }

        public int Count(string text)
        {
            // Output lines arrive on another thread, so reads share the same lock.
            lock (lines) return lines.Count(l => l.Contains(text));
        }

        /// <summary>
        /// One JSON message per line.
        /// </summary>
        public void Send(string json) => File.AppendAllText(ChatFile, json + "\n");

        public void Dispose() => process.Kill();
    }

    /// <summary>
    /// The class fixture runs one relay for all tests in this class.
    /// </summary>
    public class RelayForwardingTests : FormTests, IClassFixture<Relay>
    {
        readonly Relay relay;

        public RelayForwardingTests(Relay relay) => this.relay = relay;

        public override void Dispose()
        {
            // A closed form's loop ends after its 5 s wait; the next test starts after that.
            base.Dispose();
            Thread.Sleep(6000);
        }

        string Log => Ui.Run(() => Get<TextBox>("txtLog").Text);

        void SignIn(string days = "7")
        {
            // The argument is the certificate's lifetime in days; a negative value gives an
            // already expired one.
            var signIn = Ui.Start("stubs/coordinator-signin.sh", dir, days);
            signIn.WaitForExit();
            Assert.Equal(0, signIn.ExitCode);
        }

        /// <summary>A QR login (which saves the API values and the session), then the Coordinator's sign-in.</summary>
        void LoginAndSignIn()
        {
            Open();
            Login("12345", ApiHash);
            Ui.WaitFor(() => Get<Button>("btnLogin").Text == "Telegram logged in");
            Ui.Run(() => form.Close());
            SignIn();
        }

        [Fact]
        public void StartResumesTelegramAndForwardsWithNoClick()
        {
            LoginAndSignIn();
            // Counted before opening, so the wait below sees only a new subscription.
            int subscribers = relay.Count("Subscriber CN=Coordinator");
            Open();
            Ui.Run(() => Assert.Equal("12345", Get<TextBox>("txtApiId").Text));
            Ui.Run(() => Assert.Equal(ApiHash, Get<TextBox>("txtApiHash").Text));
            Ui.WaitFor(() => Get<Button>("btnLogin").Text == "Telegram logged in");
            // Connect stays disabled because the session resumed on its own.
            Assert.False(Ui.Run(() => Get<Button>("btnConnect").Enabled));
            Ui.WaitFor(() => relay.Count("Subscriber CN=Coordinator") > subscribers);
            relay.Send("{\"Text\":\"resumed\",\"ChannelType\":1,\"ChannelId\":7}");
            Ui.WaitFor(() => Log.Contains("SendMessage to chat 7: \"resumed\""));
        }

        [Fact]
        public void ConnectAfterAFirstQrLoginForwards()
        {
            Open();
            Login("12345", ApiHash);
            Ui.WaitFor(() => Get<Button>("btnLogin").Text == "Telegram logged in");
            SignIn();
            Ui.Run(() => Get<Button>("btnConnect").PerformClick());
            relay.Send("{\"Text\":\"first session\",\"ChannelType\":1,\"ChannelId\":7}");
            Ui.WaitFor(() => Log.Contains("SendMessage to chat 7: \"first session\""));
        }

        [Fact]
        public void RelayedChatIsForwardedByChannelType()
        {
            LoginAndSignIn();
            Open();
            // The relay's connection notice opens the subscription, which goes on to the chats.
            Ui.WaitFor(() => Get<Button>("btnConnect").Text == "Connected");
            relay.Send("{\"Text\":\"guild chat\",\"ChannelType\":1,\"ChannelId\":111,\"Entities\":[{\"Offset\":0,\"Length\":5,\"Url\":\"https://example.org/a\"}]}");
            relay.Send("{\"Text\":\"world chat\",\"ChannelType\":3,\"ChannelId\":333}");
            relay.Send("{\"Text\":\"guild channel\",\"ChannelType\":2,\"ChannelId\":222,\"ChannelHash\":99,\"Entities\":[{\"Offset\":6,\"Length\":7,\"Url\":\"https://example.org/b\"}]}");
            Ui.WaitFor(() => Log.Contains("SendMessage to channel 222 (hash 99): \"guild channel\" [6,7 https://example.org/b]"));
            Assert.Contains("SendMessage to chat 111: \"guild chat\" [0,5 https://example.org/a]", Log);
            // ChannelType 3 must not be forwarded.
            Assert.DoesNotContain("world chat", Log);
        }

        [Fact]
        public void ResumeStopsOnAMissingOrExpiredCertificateOrAFailedTelegramResume()
        {
            LoginAndSignIn();
            var lastLogin = Path.Combine(dir, "..", "Coordinator", "LastLogin.bin");
            var signedIn = File.ReadAllBytes(lastLogin);
            var unknown = (byte[])signedIn.Clone();
            // Flipping the last byte leaves a login that matches no certificate.
            unknown[unknown.Length - 1] ^= 0xFF;
            File.WriteAllBytes(lastLogin, unknown);
            Open(false);
            Assert.Equal("Unable to find certificate for last Coordinator login", Ui.CloseMessageBox());
            Ui.Run(() => form.Close());

            SignIn("-1");
            Open(false);
            Assert.Equal("Connect certificate expired", Ui.CloseMessageBox());
            Ui.Run(() => form.Close());

            // The valid login comes back, but an empty session makes the Telegram resume fail.
            File.WriteAllBytes(lastLogin, signedIn);
            File.WriteAllText("telegram.session", "");
            Open();
            // Connect is enabled again once the resume has failed.
            Ui.WaitFor(() => Get<Button>("btnConnect").Enabled);
            Assert.Contains("Telegram loggin failed when resuming client session", Ui.Balloons());
            Assert.NotEqual("Telegram logged in", Ui.Run(() => Get<Button>("btnLogin").Text));
        }
    }
}
