/*
 * Byte guild quest categories; PvE kinds take 1 to 3, PvP 4 and 5.
 */
namespace Alravia.Registry;

public enum GuildQuestType : byte
{
    PvE = 1,
    AstralPvE,
    Questing,

    PvP = 4,
    AstralPvP
}
