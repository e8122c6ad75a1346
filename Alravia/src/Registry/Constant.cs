/*
 * Holds shared numeric limits for levels and ranks, plus a default table linking four rank flags
 * of Clearance to the clearance flags each one receives.
 */
using System.Collections.Generic;

namespace Alravia.Registry;

public static class Constant
{
    public const byte MaxLevel = 70;
    public const uint CommonAuthorityRank = 2;
    public const byte TreasurerRank = 2;
    public const byte GuildQuestLevel = 68;
    /// <summary>
    /// This indicate wieder role and is assoc with a guild of wieder role
    /// </summary>
    public static IEnumerable<(Clearance, Clearance)> GetDefaultClearance()
    {
        // The iterator rebuilds the sequence on each enumeration; every pair holds one rank flag
        // and one granted flag, never combined values, and the Leader gets seven grants.
        yield return (Clearance.Leader, Clearance.Authority);
        yield return (Clearance.Leader, Clearance.Manager);
        yield return (Clearance.Leader, Clearance.Helper);
        yield return (Clearance.Leader, Clearance.QuestClearance);
        yield return (Clearance.Leader, Clearance.BanMember);
        yield return (Clearance.Leader, Clearance.BuyItem);
        yield return (Clearance.Leader, Clearance.MuteAvatar);

        // Treasurer receives four grants, all also held by the Leader.
        yield return (Clearance.Treasurer, Clearance.Manager);
        yield return (Clearance.Treasurer, Clearance.Helper);
        yield return (Clearance.Treasurer, Clearance.BuyItem);
        yield return (Clearance.Treasurer, Clearance.QuestClearance);

        // Senior officers get three and junior officers only Helper; ranks below JuniorOfficer get
        // no pair, so there are fifteen pairs in all.
        yield return (Clearance.SeniorOfficer, Clearance.Manager);
        yield return (Clearance.SeniorOfficer, Clearance.Helper);
        yield return (Clearance.SeniorOfficer, Clearance.QuestClearance);

        yield return (Clearance.JuniorOfficer, Clearance.Helper);
    }
}
