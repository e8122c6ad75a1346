/*
 * Code-first gRPC service contract, declared through protobuf-net attributes rather than a .proto
 * file.
 */
using System.Collections.Generic;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Configuration;

namespace Alravia.Operation.Contract.Relay;

// Bidirectional communication using gRPC

[Service]
public interface IRelayGameChat
{
    /// <summary>
    /// Server streaming: one status sent in, a stream of chat messages back.
    /// </summary>
    IAsyncEnumerable<GameChat>              SubscribeRelay(GameChat.ClientStatus detail,
        CallContext                           context = default);
    /// <summary>
    /// Bidirectional: chat messages stream in while status updates stream out.
    /// </summary>
    IAsyncEnumerable<GameChat.ClientStatus> ListenTelegramStatus(IAsyncEnumerable<GameChat> chat,
        CallContext                                                                         context = default);
}
