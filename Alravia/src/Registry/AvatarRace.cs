namespace Alravia.Registry;

/// <summary>
/// MasterHash value of race class
/// </summary>
public enum AvatarRace : uint
{
    /// <summary>
    /// The values run one apart; each must stay fixed.
    /// </summary>
    Aoidoi = 118408,
    Elves = 118409,
    Gibberlings = 118410,
    Xadaganians = 118411,
    Kanians = 118412,
    Orcs = 118413,
    Pridens = 118414,
    Arisen = 118415
}
