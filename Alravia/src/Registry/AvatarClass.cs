/*
 * Avatar class identifiers as uint; 104832 is skipped between Engineer and Mage.
 */
namespace Alravia.Registry;

public enum AvatarClass : uint
{
    Bard = 104829,
    Warden = 104830,
    Engineer = 104831,
    Mage = 104833,
    Summoner = 104834,
    Paladin = 104835,
    Healer = 104836,
    Psionicist = 104837,
    Scout = 104838,
    Warrior = 104839
}
