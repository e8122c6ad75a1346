using System.ComponentModel;

namespace Alravia.Registry;

/// <summary>
/// The rank ID is equivalent to <see cref="Clearance"/> order
/// The rank of guild is opposite of bitwise
/// while bit of clearance is descendant from rightmost
/// this one is ascending order of membership.
/// </summary>
public enum GuildRank : byte
{
    /// <summary>
    /// Values run 0 to 9 in the same order as the rank bits of Clearance from Leader to Forfeited,
    /// but the member names here do not match the Clearance names or the descriptions next to them.
    /// </summary>
    [Description("Guild Leader")]
    Leader,
    [Description("Treasurer")]
    Quartermaster,
    [Description("Senior Officer")]
    Officer,
    [Description("Junior Officer")]
    Veteran,
    [Description("Veteran")]
    HonoraryMember,
    [Description("Member")]
    OrdinaryMember,
    [Description("Trial")]
    Alt,
    [Description("Alternate")]
    Apprentice,
    [Description("Punished")]
    Debtor,
    [Description("Outlawed")]
    Forfeited
}
