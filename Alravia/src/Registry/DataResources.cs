namespace Alravia.Registry;

/// <summary>
/// Packed into 8 bits of a UnifiedCode; Description reports values outside this enum as bad data.
/// </summary>
public enum DataResources : byte
{
    Account = 1,
    Avatar,
    Sanction,
    Voting,
    Guild,
    Ship,
    RewardCode = 127,
    FreeRoamAddress = 128,
    PendingAddress = 129,
    /// <summary>
    /// Internal division for meta data of additional resource.
    /// </summary>
    Registry = 255
}
