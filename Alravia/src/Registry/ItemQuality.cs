/*
 * Item quality identifiers as uint; numeric order does not follow rarity, for example Common
 * 113923 is below Junk 113926, and Relic is far larger.
 */
using System.ComponentModel;

namespace Alravia.Registry;

public enum ItemQuality : uint
{
    [Description("Junk")]
    Junk = 113926,
    [Description("Common")]
    Common = 113923,
    [Description("Uncommon")]
    Uncommon = 113931,
    [Description("Rare")]
    Rare = 113929,
    [Description("Epic")]
    Epic = 113924,
    [Description("Legendary")]
    Legendary = 113927,
    [Description("Relic")]
    Relic = 187863040,
    [Description("System Item")]
    Goods = 113925
}
