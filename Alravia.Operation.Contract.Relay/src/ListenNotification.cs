/*
 * Notification message contract and a server-streaming service that takes no request message and
 * yields notifications for as long as the call is open.
 */
using System.Collections.Generic;
using Alravia.Registry;
using ProtoBuf;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Configuration;

namespace Alravia.Operation.Contract.Relay;


[ProtoContract]
public class NotificationMessage
{
    [ProtoMember(1)] public uint             UserId;
    [ProtoMember(2)] public NotificationType Type;
    [ProtoMember(3)] public string           Message;
    [ProtoMember(4)] public bool             IsRequireFormat;
}


[Service]
public interface IListenNotification
{
    IAsyncEnumerable<NotificationMessage> ListenNotification(CallContext context = default);
}
