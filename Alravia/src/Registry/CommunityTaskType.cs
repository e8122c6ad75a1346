/*
 * Community task kinds as ushort: resource transfers take 1 and 2, guild quests 261 to 290, listed
 * out of numeric order.
 */
namespace Alravia.Registry;

public enum CommunityTaskType : ushort
{
    SendGuildResource = 1,
    RequestGuildResource,

    GuildQuestPvP = 266,

    GuildQuestAstralMob = 261,
    GuildQuestQuesting = 263,
    
    GuildQuestDestroyShip = 264,
    
    GuildQuestPvE = 267,
    GuildQuestCurrency = 268,
    
    GuildQuestEscort = 269,
    GuildQuestBonus = 290
}
