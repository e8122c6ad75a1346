// Stand-in for the WTelegramClient library (namespaces WTelegram and TL): the library is not
// served here and Telegram's servers cannot be reached. It holds only the members that the bridge
// client calls. A QR login signs in the OS account that runs the program and keeps that user in the
// session file; each sent message is written as one line through Helpers.Log and to standard output.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace WTelegram
{
    public static class Helpers
    {
        public static Action<int, string> Log;
    }

    public class Client
    {
        readonly int apiId;
        readonly string apiHash;
        readonly string sessionPathname;
        TL.User user;

        public Client(int apiId, string apiHash, string sessionPathname)
        {
            this.apiId = apiId;
            this.apiHash = apiHash;
            this.sessionPathname = sessionPathname;
        }

        public long UserId => user?.id ?? 0;

        public Task ConnectAsync(bool quickResume) => Task.Run(() =>
        {
            CheckApiHash();
            if (quickResume)
                user = ReadSession();
        });

        public Task<TL.User> LoginUserIfNeeded() => Task.Run(() =>
        {
            CheckApiHash();
            // When no session file holds a user, this stub throws; WTelegramClient instead asks
            // for login details through its config callback.
            user = user ?? ReadSession() ?? throw new InvalidOperationException("No signed-in user in " + sessionPathname);
            Helpers.Log?.Invoke(2, $"Resumed session of {user.MainUsername} (id {user.id})");
            return user;
        });

        public async Task<TL.User> LoginWithQRCode(Action<string> qrDisplay)
        {
            CheckApiHash();
            var token = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(token);
            qrDisplay("tg://login?token=" + Convert.ToBase64String(token).TrimEnd('=').Replace('+', '-').Replace('/', '_'));
            return await Task.Run(() =>
            {
                var name = Environment.UserName;
                using (var sha = SHA256.Create())
                    user = new TL.User { id = BitConverter.ToInt64(sha.ComputeHash(Encoding.UTF8.GetBytes(name)), 0) & 0xFFFFFFFFFF, MainUsername = name };
                File.WriteAllLines(sessionPathname, new[] { user.id.ToString(), user.MainUsername });
                Helpers.Log?.Invoke(2, $"Logged in as {user.MainUsername} (id {user.id}) with app {apiId}");
                return user;
            });
        }

        public Task SendMessageAsync(TL.InputPeer peer, string text, TL.MessageEntity[] entities = null)
        {
            var line = $"SendMessage to {peer}: \"{text}\"" + string.Concat((entities ?? new TL.MessageEntity[0])
                .Select(e => $" [{e.offset},{e.length} {(e as TL.MessageEntityTextUrl)?.url}]"));
            Console.WriteLine(line);
            Helpers.Log?.Invoke(2, line);
            return Task.CompletedTask;
        }

        void CheckApiHash()
        {
            if (!Regex.IsMatch(apiHash ?? "", "^[0-9a-fA-F]{32}$"))
                throw new ArgumentException("API_ID_INVALID: api_hash must be 32 hex digits");
        }

        TL.User ReadSession()
        {
            var lines = File.Exists(sessionPathname) ? File.ReadAllLines(sessionPathname) : new string[0];
            return lines.Length == 2 && long.TryParse(lines[0], out var id) ? new TL.User { id = id, MainUsername = lines[1] } : null;
        }
    }
}

namespace TL
{
    public class User
    {
        public long id;
        public string MainUsername;
    }

    public abstract class InputPeer { }

    public class InputPeerChat : InputPeer
    {
        public long chat_id;
        public InputPeerChat(long chat_id) => this.chat_id = chat_id;
        public override string ToString() => "chat " + chat_id;
    }

    public class InputPeerChannel : InputPeer
    {
        public long channel_id;
        public long access_hash;
        public InputPeerChannel(long channel_id, long access_hash)
        {
            this.channel_id = channel_id;
            this.access_hash = access_hash;
        }
        public override string ToString() => $"channel {channel_id} (hash {access_hash})";
    }

    public abstract class MessageEntity
    {
        public int offset;
        public int length;
    }

    public class MessageEntityTextUrl : MessageEntity
    {
        public string url;
    }
}
