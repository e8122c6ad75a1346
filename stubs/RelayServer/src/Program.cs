// Stand-in for the game's relay server, which is not part of this project. It serves the
// IRelayGameChat code-first with gRPC-Web on https://127.0.0.1:9933, requires a client certificate
// and accepts any. SubscribeRelay streams the chat file named on the command line: each line is one
// GameChat as JSON, sent once to one subscriber; lines appended later are sent as they come. Each
// subscription starts with a connection notice, a GameChat of ChannelType 255.
// Usage: RelayServer CHATFILE SERVER.crt SERVER.key (relay.sh beside this folder makes the certificate).
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Channels;
using Alravia.Operation.Contract.Relay;
using Grpc.AspNetCore.Web;
using Grpc.Core;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Server;

var chats = Channel.CreateUnbounded<GameChat>();
_ = Task.Run(async () =>
{
    var json = new JsonSerializerOptions { IncludeFields = true };
    using var reader = new StreamReader(new FileStream(args[0], FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite));
    var pending = "";
    while (true)
    {
        pending += await reader.ReadToEndAsync();
        for (int nl; (nl = pending.IndexOf('\n')) >= 0; pending = pending[(nl + 1)..])
            if (pending[..nl].Trim().Length > 0)
                await chats.Writer.WriteAsync(JsonSerializer.Deserialize<GameChat>(pending[..nl], json)!);
        await Task.Delay(200);
    }
});

var builder = WebApplication.CreateBuilder();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 9933, listen =>
{
    listen.Protocols = HttpProtocols.Http1AndHttp2;
    listen.UseHttps(X509Certificate2.CreateFromPemFile(args[1], args[2]), https =>
    {
        https.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
        https.ClientCertificateValidation = (certificate, chain, errors) => true;
    });
}));
builder.Services.AddCodeFirstGrpc();
builder.Services.AddSingleton(chats);
var app = builder.Build();
app.UseGrpcWeb(new GrpcWebOptions { DefaultEnabled = true });
app.MapGrpcService<RelayGameChat>();
app.Run();

class RelayGameChat(Channel<GameChat> chats) : IRelayGameChat
{
    public async IAsyncEnumerable<GameChat> SubscribeRelay(GameChat.ClientStatus detail, CallContext context = default)
    {
        var certificate = context.ServerCallContext!.GetHttpContext().Connection.ClientCertificate;
        Console.WriteLine($"Subscriber {certificate?.Subject}: TelegramId {detail.TelegramId}, AccountId {detail.AccountId}, IsOnline {detail.IsOnline}");
        yield return new GameChat { ChannelType = 255 };
        await foreach (var chat in chats.Reader.ReadAllAsync(context.CancellationToken))
            yield return chat;
    }

    public IAsyncEnumerable<GameChat.ClientStatus> ListenTelegramStatus(IAsyncEnumerable<GameChat> chat, CallContext context = default)
        => throw new RpcException(new Status(StatusCode.Unimplemented, "Not served by the relay stand-in"));
}
