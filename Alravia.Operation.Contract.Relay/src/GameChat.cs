/*
 * Protobuf message contracts for relaying chat: a chat message carrying sender, text, channel
 * identifiers and formatting entities, plus nested client-status and entity-format types. The
 * ProtoMember numbers, not the field names, define the wire format, so renumbering a field breaks
 * compatibility with peers using the old numbers.
 */
using ProtoBuf;

namespace Alravia.Operation.Contract.Relay;

[ProtoContract]
public class GameChat
{
    [ProtoMember(1)] public long TelegramUserId;
    [ProtoMember(2)] public string Text;
    [ProtoMember(3)] public byte ChannelType;
    [ProtoMember(4)] public long ChannelId;
    [ProtoMember(5)] public long ChannelHash;
    [ProtoMember(6)] public EntityFormat[] Entities;


    [ProtoContract]
    public class ClientStatus
    {
        public ClientStatus(long tlId, uint accountId, bool isOnline)
        {
            TelegramId = tlId;
            AccountId  = accountId;
            IsOnline   = isOnline;
        }

        /// <summary>
        /// The parameterless constructor lets the serializer create an empty instance and then fill
        /// the fields while reading a message.
        /// </summary>
        public ClientStatus()
        {
        }


        [ProtoMember(1)] public long TelegramId;
        [ProtoMember(2)] public uint AccountId;
        [ProtoMember(3)] public bool IsOnline;
    }


    [ProtoContract]
    public struct EntityFormat
    {
        /// <summary>
        /// Zeroes Offset and Length explicitly; Url is not set, so it stays null.
        /// </summary>
        public EntityFormat() => Offset = Length = 0;

        public EntityFormat(int offset, int length, string url)
        {
            Offset = offset;
            Length = length;
            Url    = url;
        }

        [ProtoMember(1)] public int    Offset;
        [ProtoMember(2)] public int    Length;
        [ProtoMember(3)] public string Url;
    }
}
