/*
 * Defines guild clearance as uint bit flags so ranks and permissions combine in one value; each
 * member holds one bit, NoClearance is zero, and Description attributes supply display text.
 */
using System;
using System.ComponentModel;

namespace Alravia.Registry;

/// <summary>
/// Flags lets values be OR-ed; bit 1, bits 14 and 15, and bits 24 to 29 are unassigned.
/// </summary>
[Flags]
public enum Clearance : uint
{
    [Description("No clearance")]
    NoClearance = 0,
    [Description("Guild Leader")]
    Leader = 1,
    [Description("Treasurer")]
    Treasurer = 1 << 2,
    [Description("Senior Officer")]
    SeniorOfficer = 1 << 3,
    [Description("Junior Officer")]
    JuniorOfficer = 1 << 4,
    [Description("Veteran")]
    Veteran = 1 << 5,
    [Description("Member")]
    OrdinaryMember = 1 << 6,
    [Description("Trial")]
    TrialMember = 1 << 7,
    [Description("Alternate")]
    Apprentice = 1 << 8,
    [Description("Punished")]
    Debtor = 1 << 9,
    [Description("Outlawed")]
    Forfeited = 1 << 10,

    /// <summary>
    /// From here the bits name roles and permissions; Constant.GetDefaultClearance pairs rank bits
    /// with them.
    /// </summary>
    [Description("Guild Authority")]
    Authority = 1 << 11,
    [Description("Guild Manager")]
    Manager = 1 << 12,
    [Description("Helper")]
    Helper = 1 << 13,
    [Description("Authorize mute other member")]
    MuteAvatar = 1 << 16,
    [Description("Authorize to ban other player")]
    BanMember = 1 << 17,
    [Description("In-guild voting")]
    InGuildVote = 1 << 18,
    [Description("Vote for guild")]
    VoteForGuild = 1 << 19,
    [Description("Manage Quest")]
    QuestClearance = 1 << 20,
    [Description("View other member detail")]
    ViewOtherDetail = 1 << 21,
    [Description("Request for Item")]
    RequestItem = 1 << 22,
    [Description("Authorize spent guild point")]
    BuyItem = 1 << 23,

    /// <summary>
    /// Bit 30 is a system state, apart from ranks and permissions.
    /// </summary>
    [Description("[System] Avatar deleted")]
    Deleted = 1 << 30
}
