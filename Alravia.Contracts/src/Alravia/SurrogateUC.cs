using ProtoBuf;

namespace Alravia;

[ProtoContract]
public class SurrogateUC
{
    [ProtoMember(1)]
    public ulong Value { get; set; }

    public static implicit operator SurrogateUC(UnifiedCode uc) => new SurrogateUC
    {
        Value = uc.Pack()
    };

    public static implicit operator UnifiedCode(SurrogateUC surrogate) => new UnifiedCode(surrogate.Value);
}
