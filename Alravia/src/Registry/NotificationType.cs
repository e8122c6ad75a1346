/*
 * Notification kinds, int-backed; BadData is zero, so unset values read as BadData.
 */
namespace Alravia.Registry;

public enum NotificationType
{
    BadData = 0,
    CrystalInboundHandling,
    RewardCode
}
