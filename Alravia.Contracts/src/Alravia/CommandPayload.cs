using System.Collections.Generic;
using ProtoBuf;

namespace Alravia;

/////////////////////////////////////////////////////////////////////////////////////////////
[ProtoContract]
public class CommandPayload
{
    [ProtoMember(1)]
    public Operation.ExecutionType Type;
    [ProtoMember(2)]
    public Operation.Contract.PackedBinaryData Payload;
    [ProtoMember(3)]
    public List<CommandPayload> SubCommand;
}
