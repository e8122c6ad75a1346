/*
 * A Windows Forms window that logs a WTelegram user client in by QR code and forwards chat
 * messages from a gRPC relay subscription into Telegram groups or channels. When shown, it
 * restores saved API credentials and an existing session file and resumes the Telegram login. If a
 * signed-in certificate from the Coordinator's LastLogin.bin is found, it starts a background loop
 * that calls Listen over and over with a pause between runs. Listen opens a server stream through
 * ClientRegistry, whose lazily built gRPC-Web client presents ConnectCertificate as its TLS client
 * certificate, so the certificate must be loaded before the first subscription. The static
 * IsRunning and cancellationTokenSource are shared by the UI thread and the loop, and closing the
 * form clears the one and cancels the other.
 */
using Grpc.Core;
using Grpc.Net.ClientFactory;
using Alravia.Operation.Contract.Relay;
using ProtoBuf;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.ClientFactory;
using QRCoder;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using TL;
using WTelegram;
using Grpc.Net.Client;
using Grpc.Net.Client.Web;

namespace Alravia.Operation.Client.BridgeClient
{
    static class ByteArrayEx
    {
        [System.Runtime.InteropServices.DllImport("msvcrt.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal static extern int memcmp(byte[] b1, byte[] b2, long count);

        /// <summary>
        /// True only when the lengths match and memcmp over that length returns 0; the length test
        /// runs first, so memcmp never reads past the shorter array, and a null array throws on
        /// Length.
        /// </summary>
        internal static bool ByteArrayCompare(this byte[] b1, byte[] b2)
        {
            return b1.Length == b2.Length && memcmp(b1, b2, b1.Length) == 0;
        }
    }


    class MainUI : Form
    {
        /// <summary>
        /// Created at resume or at QR login; Listen reads its UserId and sends through it, so a
        /// subscription started while it is null fails in Listen's general catch and waits 10 s.
        /// </summary>
        WTelegram.Client client;
        /// <summary>
        /// Replaced by a new source at each Listen call, so cancelling it ends only the
        /// subscription that is running then.
        /// </summary>
        private static System.Threading.CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Set by LoadConnectCertificate and read once, by ClientRegistry's static constructor.
        /// </summary>
        private static X509Certificate2 ConnectCertificate;
        private static bool IsRunning;
        private System.ComponentModel.IContainer components;

        public MainUI()
        {
            InitializeComponent();
            // Minimizing hides the window to the tray with a 1 s balloon; the double-click handler
            // sets tray.Tag while it restores, so the Resize raised by that restore does not hide
            // the window again.
            Resize += (s, e) =>
            {
                if (WindowState == FormWindowState.Minimized && tray.Tag is null)
                {
                    tray.ShowBalloonTip(1000);
                    Hide();
                }
            };
            tray.DoubleClick += (s, e) =>
            {
                tray.Tag = true;
                Show();
                WindowState = FormWindowState.Normal;
                tray.Tag = null;
            };
            Shown += this.MainUI_Shown;
            FormClosing += (s, e) =>
            {
                // Stops the loop and cancels the current subscription, so no new one is opened, and
                // takes the tray icon down, whose finalizer would otherwise keep the process alive.
                IsRunning = false;
                cancellationTokenSource?.Cancel();
                tray.Visible = false;
            };
        }

        void MainUI_Shown(object sender, EventArgs e)
        {
            // WTelegram and Listen log from other threads, so each line is appended to txtLog
            // through Invoke; the level argument is ignored.
            Helpers.Log = (i, s) => { InvokeSafe(() => txtLog.AppendText(s + Environment.NewLine)); };
            try
            {
                Configuration.Load();
                if (Configuration.Instance?.ApiHash != null)
                {
                    txtApiId.Text = Configuration.Instance.ApiId.ToString();
                    txtApiHash.Text = Configuration.Instance.ApiHash;
                }
                // Each early return leaves the form idle for a manual Login: empty fields, a
                // non-numeric api_id, or no session file.
                if (txtApiId.Text.Length == 0 || txtApiHash.Text.Length == 0) return;
                if (!int.TryParse(txtApiId.Text, out var apiId)) return;

                var session_pathname = Path.GetFullPath(@"telegram.session");
                if (!File.Exists(session_pathname)) return;

                // Grows the form by the 305-pixel QR box height; ContinueLoadAfterTelegramLogin
                // shrinks it again only when the resumed login fails.
                this.Size = new System.Drawing.Size(this.Width, this.Height + QRBox.Height);
                this.client = new WTelegram.Client(apiId, txtApiHash.Text, session_pathname);
                this.client.ConnectAsync(true).ConfigureAwait(false);
                // The continuation runs off the UI thread, so it reaches the controls through
                // InvokeSafe.
                this.client.LoginUserIfNeeded().ContinueWith((t) =>
                {
                    InvokeSafe(() => ContinueLoadAfterTelegramLogin(t));
                });

                // Can throw OperationCanceledException, which the catch below shows as a plain
                // message; the Telegram login already started goes on either way.
                if (!LoadConnectCertificate()) return;

                IsRunning = true;
                btnConnect.Enabled = false;
                // Listen swallows its own errors, so this loop ends only when IsRunning is
                // cleared; each pass waits 5 s after a subscription ends.
                _ = Task.Factory.StartNew(() =>
                {
                    while (IsRunning)
                    {
                        Listen().Wait();
                        Task.Delay(5000).Wait();
                    }
                });


            }
            catch (OperationCanceledException ec)
            {
                MessageBox.Show(this, ec.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString());
            }
        }

        /// <summary>
        /// Reads the certificate of the last Coordinator login into ConnectCertificate; false when
        /// LastLogin.bin is missing or not signed in, OperationCanceledException when the certificate
        /// is missing or expired.
        /// </summary>
        bool LoadConnectCertificate()
        {
            // Resolved against the current directory, so it names a Coordinator folder beside the
            // working folder.
            var lastlogin_path = Path.GetFullPath(Path.Combine(@"..\", "Coordinator", @"LastLogin.bin"));
            if (!File.Exists(lastlogin_path)) return false;
            using (var configReader = File.OpenRead(lastlogin_path))
            {
                // protobuf-net fills only tags 1 and 3 of cacheLogin, skipping any other fields in
                // the file.
                cacheLogin info = Serializer.Deserialize<cacheLogin>(configReader);
                if (!info.SignedIn)
                {
                    return false;
                }

                using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
                {
                    store.Open(OpenFlags.OpenExistingOnly);
                    // GetCertHash gives the certificate's SHA-1 hash bytes, compared byte for byte
                    // with the stored thumbprint; the first match wins.
                    MainUI.ConnectCertificate = store.Certificates.Cast<X509Certificate2>().FirstOrDefault(x => x.GetCertHash().AsSpan().SequenceEqual(info.LastThumbprint));

                    if (MainUI.ConnectCertificate is null)
                    {
                        throw new OperationCanceledException("Unable to find certificate for last Coordinator login");
                    }

                    // NotAfter is in local time, so it is compared with DateTime.Now and not
                    // UtcNow.
                    if (MainUI.ConnectCertificate.NotAfter < DateTime.Now)
                    {
                        throw new OperationCanceledException("Connect certificate expired");
                    }
                        
                }

            }
            return true;
        }

        /// <summary>
        /// Runs the action synchronously on the UI thread, blocking the calling thread until it
        /// finishes; exceptions from the action come back to that caller.
        /// </summary>
        void InvokeSafe(Action action)
        {
            Invoke(new MethodInvoker(() =>
            {
                action();
            }));
        }


        void ContinueLoadAfterTelegramLogin(Task<TL.User> taskLogin)
        {
            // Connect stays enabled only when the resumed login failed, leaving the user a manual
            // way to start the relay.
            btnConnect.Enabled = taskLogin.IsFaulted;
            if (taskLogin.IsFaulted)
            {
                this.Size = new System.Drawing.Size(this.Width, this.Height - QRBox.Height);
                txtLog.SendToBack();
                tray.ShowBalloonTip(1000, "Alravia Bridge Client", "Telegram loggin failed when resuming client session", ToolTipIcon.Warning);
            }
            else
            {
                btnLogin.Text = "Telegram logged in";
            }
        }

        /// <summary>
        /// Builds a new client over the same session file and starts a QR login whose callback
        /// draws each code; a non-numeric api_id throws FormatException, which the general catch
        /// shows in full.
        /// </summary>
        void btnLogin_Click(object? sender, EventArgs e)
        {
            try
            {
                if (txtApiId.Text.Length == 0)
                    throw new ArgumentException("Please fill api_id");
                else if (txtApiHash.Text.Length == 0)
                    throw new ArgumentException("Please fill api_hash");

                var apiId = int.Parse(txtApiId.Text);

                var session_pathname = Path.GetFullPath(@"telegram.session");
                this.client = new WTelegram.Client(apiId, txtApiHash.Text, session_pathname);

                this.Size = new System.Drawing.Size(this.Width, this.Height + QRBox.Height);
                // Repaints the grown form before the login starts, so the empty QR area shows at
                // once.
                this.Update();
                this.client
                    .LoginWithQRCode(this.showQRCode)
                    .ContinueWith((t) =>
                    {
                        InvokeSafe(() => HandleTelegramLoginResult(t));
                    });
                // Stays disabled while the QR login is pending; HandleTelegramLoginResult enables
                // it again on failure.
                btnLogin.Enabled = false;
                txtLog.SendToBack();
            }
            catch (ArgumentException ec)
            {
                MessageBox.Show(this, ec.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString());
            }
        }

        private void HandleTelegramLoginResult(Task<TL.User> taskLogin)
        {
            // IsFaulted is tested first so Result is read only from a task that did not fault; a
            // user id of 0 also counts as failure.
            if (!taskLogin.IsFaulted && taskLogin.Result.id != 0)
            {
                this.QRBox.Visible = false;
                btnLogin.Text = "Telegram logged in";
                // Credentials are saved only after a successful login, so the next start can
                // resume with the session file.
                Configuration.Instance ??= new Configuration();
                Configuration.Instance.ApiId = long.Parse(txtApiId.Text);
                Configuration.Instance.ApiHash = txtApiHash.Text;
                Configuration.Save();
                tray.ShowBalloonTip(500, "Alravia Bridge Client", "Telegram logged in as [" + taskLogin.Result.MainUsername + "]", ToolTipIcon.Info);
            }
            else
            {
                btnLogin.Enabled = true;
            }
            // Undoes the growth from btnLogin_Click whether the login succeeded or not.
            this.Size = new System.Drawing.Size(this.Width, this.Height - QRBox.Height);
        }

        private void showQRCode(string str)
        {
            // Renders the login string as a PNG QR code with ECC level Q and 20 pixels per module,
            // then loads it into QRBox, which zooms it to fit.
            using (QRCodeGenerator qrCodeGenerator = new QRCodeGenerator())
            using (QRCodeData qrCodeData = qrCodeGenerator.CreateQrCode(str, QRCodeGenerator.ECCLevel.Q))
            using (PngByteQRCode qrCode = new PngByteQRCode(qrCodeData))
            using (var ms = new MemoryStream(qrCode.GetGraphic(20)))
            {
                QRBox.Image = System.Drawing.Image.FromStream(ms);

            }
        }

        private void btnConnect_Click(object? sender, EventArgs e)
        {
            try
            {
                // Reads the certificate as the start does, which after a first login has not read it.
                if (!LoadConnectCertificate()) return;
            }
            catch (OperationCanceledException ec)
            {
                MessageBox.Show(this, ec.Message);
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString());
                return;
            }
            this.btnConnect.Enabled = false;
            IsRunning = true;

            // Waits 5 s after each ended subscription, as the resume loop does, so that a relay
            // which closes streams at once is not reconnected in a tight loop.
            _ = Task.Factory.StartNew(() =>
            {
                while (IsRunning)
                {
                    Listen().Wait();
                    Task.Delay(5000).Wait();
                }
            }, TaskCreationOptions.LongRunning | TaskCreationOptions.PreferFairness);

        }

        /// <summary>
        /// Runs one relay subscription until the stream ends, is cancelled or fails. Errors are
        /// never rethrown; they are written to the log and turned into a wait (30 s for RPC errors
        /// other than Cancelled, 10 s for others), so the calling loop keeps going.
        /// </summary>
        async Task Listen()
        {
            try
            {
                // Stored in the static field so that closing the form cancels this stream.
                cancellationTokenSource = new CancellationTokenSource();
                var cancellationToken = cancellationTokenSource.Token;

                var callOptions = new CallOptions(cancellationToken: cancellationToken);
                var context = new CallContext(callOptions);


                // Built from the logged-in Telegram user's id.
                var clientStatus = new GameChat.ClientStatus(this.client.UserId, 0, true);

                // Checked again so that a close between the loop's test and here opens no new
                // stream.
                if (IsRunning)
                {
                    // The first GetService call runs ClientRegistry's static constructor, which reads
                    // ConnectCertificate; it must be set by then, or the client is built without a
                    // certificate.
                    var relayStream = ClientRegistry.GetService<IRelayGameChat>().SubscribeRelay(clientStatus, context).GetAsyncEnumerator();
                    try
                    {
                        // Each MoveNextAsync waits for the next relay message and returns false
                        // when the server ends the stream; cancellation surfaces as an
                        // RpcException with StatusCode.Cancelled.
                        while (await relayStream.MoveNextAsync())
                        {
                            var next = relayStream.Current;
                            try
                            {
                                // Channel type 255 is a connection notice rather than a chat
                                // message; it marks the button as connected, and the
                                // subscription goes on to the chats.
                                if (next.ChannelType == 255)
                                {
                                    // Invoke blocks the stream loop until the UI has updated the
                                    // button.
                                    this.Invoke(new MethodInvoker(() =>
                                    {
                                        this.btnConnect.Text = "Connected";
                                    }));
                                    continue;
                                }

                                // Only GuildChat (1) and GuildChannel (2) are forwarded, as a
                                // basic group by id or as a channel by id and access hash; for
                                // example ChannelType 3 (WorldChat) is skipped.
                                ChatGroupType serverChatType = (ChatGroupType)next.ChannelType;
                                InputPeer chatToReceive;

                                if (serverChatType == ChatGroupType.GuildChat)
                                {
                                    chatToReceive = new InputPeerChat(next.ChannelId);
                                }
                                else if (serverChatType == ChatGroupType.GuildChannel)
                                {
                                    chatToReceive = new InputPeerChannel(next.ChannelId, next.ChannelHash);
                                }
                                else
                                {
                                    continue;
                                }


                                // Each relay entity becomes a text-URL entity with its offset and
                                // length passed on unchanged; with no entities the array is null
                                // and the text goes out plain.
                                MessageEntity[]? entities = next.Entities?.Select(x => new MessageEntityTextUrl()
                                {
                                    length = x.Length,
                                    offset = x.Offset,
                                    url = x.Url
                                }).ToArray();

                                // The send is started without awaiting, so the next relay message
                                // is read without waiting for Telegram; the empty catch keeps one
                                // bad message from ending the subscription.
                                _ = this.client.SendMessageAsync(chatToReceive, next.Text, entities: entities);
                            }
                            catch
                            {
                            }
                        }
                    }
                    finally
                    {
                        // Disposing the enumerator ends the streaming call whether the loop
                        // finished, was cancelled or threw.
                        if (relayStream is not null)
                            await relayStream.DisposeAsync();
                    }
                }

            }
            catch (RpcException ex)
            {
                // A cancelled call, as from closing the form, returns at once; other RPC errors
                // wait 30 s here plus the caller's 5 s, about 35 s between attempts.
                if (ex.StatusCode != StatusCode.Cancelled)
                {
                    Helpers.Log?.Invoke(4, "Relay subscription failed: " + ex.Message);
                    Task.Delay(30000).Wait();
                }
            }
            catch (Exception ex)
            {
                Helpers.Log?.Invoke(4, "Relay subscription failed: " + ex.Message);
                // Any other error waits 10 s plus the caller's 5 s, about 15 s before the next
                // subscription.
                Task.Delay(10000).Wait();
            }
        }

        void chkShowLog_CheckedChanged(object sender, EventArgs e)
        {
            // The log and the QR box share one location and size, so which one shows depends only
            // on z-order.
            if (chkShowLog.Checked)
            {
                // At the collapsed height (client area 99) the form is shorter than the 305-pixel
                // log, so it grows by 305 before the log is shown.
                if (this.Size.Height < txtLog.Size.Height)
                    this.Size = new System.Drawing.Size(this.Width, this.Height + QRBox.Height);
                txtLog.BringToFront();
            }
            else txtLog.SendToBack();
        }

        #region Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the tray icon, so disposing it also removes that icon.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainUI));
            this.tray = new System.Windows.Forms.NotifyIcon(this.components);
            this.txtApiId = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtApiHash = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnLogin = new System.Windows.Forms.Button();
            this.QRBox = new System.Windows.Forms.PictureBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.chkShowLog = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.QRBox)).BeginInit();
            this.SuspendLayout();
            // 
            // tray
            // 
            this.tray.BalloonTipText = "AO Server Windows is hidden";
            this.tray.Icon = ((System.Drawing.Icon)(resources.GetObject("tray.Icon")));
            this.tray.Visible = true;
            // 
            // txtApiId
            // 
            this.txtApiId.Location = new System.Drawing.Point(96, 12);
            this.txtApiId.Name = "txtApiId";
            this.txtApiId.Size = new System.Drawing.Size(221, 23);
            this.txtApiId.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "App api_id";
            // 
            // txtApiHash
            // 
            this.txtApiHash.Location = new System.Drawing.Point(96, 41);
            this.txtApiHash.Name = "txtApiHash";
            this.txtApiHash.Size = new System.Drawing.Size(221, 23);
            this.txtApiHash.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 15);
            this.label2.TabIndex = 1;
            this.label2.Text = "App api_hash";
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(35, 70);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(120, 23);
            this.btnLogin.TabIndex = 2;
            this.btnLogin.Text = "Login";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // QRBox
            // 
            this.QRBox.Location = new System.Drawing.Point(12, 99);
            this.QRBox.Name = "QRBox";
            this.QRBox.Size = new System.Drawing.Size(305, 305);
            this.QRBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.QRBox.TabIndex = 3;
            this.QRBox.TabStop = false;
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(176, 70);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(120, 23);
            this.btnConnect.TabIndex = 4;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // txtLog
            // 
            this.txtLog.BackColor = System.Drawing.Color.Black;
            this.txtLog.ForeColor = System.Drawing.Color.Lime;
            this.txtLog.Location = new System.Drawing.Point(12, 99);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.Size = new System.Drawing.Size(305, 305);
            this.txtLog.TabIndex = 5;
            // 
            // chkShowLog
            // 
            this.chkShowLog.AutoSize = true;
            this.chkShowLog.Location = new System.Drawing.Point(12, 75);
            this.chkShowLog.Name = "chkShowLog";
            this.chkShowLog.Size = new System.Drawing.Size(15, 14);
            this.chkShowLog.TabIndex = 6;
            this.chkShowLog.UseVisualStyleBackColor = true;
            this.chkShowLog.CheckedChanged += new System.EventHandler(this.chkShowLog_CheckedChanged);
            // 
            // MainUI
            // 
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(329, 99);
            this.Controls.Add(this.chkShowLog);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.QRBox);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtApiHash);
            this.Controls.Add(this.txtApiId);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainUI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Alravia Bridge client";
            ((System.ComponentModel.ISupportInitialize)(this.QRBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Touches a control, so it must run on the UI thread.
        /// </summary>
        private void SetConnectedText()
        {

            this.btnConnect.Text = "Connected";
        }

        /// <summary>
        /// Field numbers must match the ones used in LastLogin.bin; tag 2 is not mapped here and is
        /// skipped when read.
        /// </summary>
        [ProtoBuf.ProtoContract]
        internal class cacheLogin
        {
            [ProtoMember(1)]
            public bool SignedIn = false;

            /// <summary>
            /// Holds the certificate hash that LoadConnectCertificate compares with GetCertHash.
            /// </summary>
            [ProtoMember(3)]
            public byte[] LastThumbprint;

        }


        /// <summary>
        /// Its static constructor runs once, on first use, so the certificate and handler it
        /// captures then are used for every later call until the process restarts.
        /// </summary>
        private class ClientRegistry
        {
            private static readonly Microsoft.Extensions.DependencyInjection.ServiceProvider _serviceProvider;
            private static readonly HttpClientHandler _httpClientHandler;

            static ClientRegistry()
            {
                _httpClientHandler = new HttpClientHandler();

                _httpClientHandler.ClientCertificates.Add(MainUI.ConnectCertificate);

                var services = new ServiceCollection();
                ConfigureServices(services);
                _serviceProvider = services.BuildServiceProvider();
            }


            private static void ConfigureServices(ServiceCollection services)
            {
                services.AddCodeFirstGrpcClient<IRelayGameChat>(configureClient);
            }

            /// <summary>
            /// Points the client at a fixed local endpoint and wraps the shared handler in
            /// GrpcWebHandler, so calls go as gRPC-Web and carry its client certificate.
            /// </summary>
            private static void configureClient(GrpcClientFactoryOptions options)
            {
                options.Address = new Uri("https://127.0.0.1:9933");

                options.ChannelOptionsActions.Add(o =>
                {
                    o.HttpHandler = new GrpcWebHandler(_httpClientHandler);
                });
            }

            [System.Diagnostics.DebuggerStepThrough]
            public static T GetService<T>() => _serviceProvider.GetService<T>();


        }

        /// <summary>
        /// Byte values match the relay's ChannelType; Listen forwards only GuildChat and
        /// GuildChannel, and 255 is not a member, so it is handled before the cast.
        /// </summary>
        internal enum ChatGroupType : byte
        {
            Undefined = 0,

            GuildChat = 1,
            GuildChannel = 2,

            WorldChat = 3,
            WorldChatEmpire = 4,
            WorldChatLeague = 5,

            GroupChat = 6,
            GroupChannel = 7,

            RaidChat = 8,
            RaidChannel = 9,

            Whisper = 10
        }

        #endregion

        private System.Windows.Forms.NotifyIcon tray;
        private System.Windows.Forms.TextBox txtApiId;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtApiHash;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnLogin;
        private System.Windows.Forms.PictureBox QRBox;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.CheckBox chkShowLog;

    }
}
