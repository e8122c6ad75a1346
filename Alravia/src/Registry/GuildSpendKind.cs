/*
 * Names the reasons for guild point movements as byte codes, each Description starting with a
 * bracketed category; values are grouped into numeric ranges by source.
 */
using System.ComponentModel;

namespace Alravia.Registry;

public enum GuildSpendKind : byte
{
    [Description("[System]Buffer")]
    SystemBuffer = 1,
    [Description("[System]Migration ")]
    SumaryForStorage,
    [Description("[System]Daily Reward")]
    RewardFromDaily,
    [Description("[Quest]Main quest reward")]
    RewardFromQuest,
    [Description("[Quest]Bonus quest reward")]
    RewardBonusQuest,
    [Description("[System]Ranking Reward")]
    RewardFromRanking,
    /// <summary>
    /// System migration and liquidation entries start at 12, leaving 7 to 11 unused.
    /// </summary>
    [Description("[System]Migrate daily")]
    Migrate = 12,
    [Description("[System]Liquidate Guild Point")]
    LiquidatePoint = 13,
    [Description("[System]Liquidate Guild Potential")]
    LiquidatePotential = 14,
    /// <summary>
    /// Member exchanges use 51 to 53.
    /// </summary>
    [Description("[Member]Exchange")]
    MemberCharging = 51,
    [Description("[Member]Exchange Crystal")]
    MemberExchangeCrystal = 52,
    [Description("[Member]Exchange Premium Crystal")]
    MemberExchangePremium = 53,

    /// <summary>
    /// Shop purchases and quest penalties continue from 151, so BonusQuestRequirement is 154.
    /// </summary>
    [Description("[Shop]Requisition buy item")]
    DirectBuy = 151,
    [Description("[Shop]Member request item")]
    MemberRequest,
    [Description("[System]Quest failure penalty")]
    QuestStartRequirement,
    [Description("[System]Bonus quest failure penalty")]
    BonusQuestRequirement
}
