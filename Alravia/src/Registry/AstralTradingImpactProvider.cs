namespace Alravia.Registry;

/// <summary>
/// The provider of point, it should be identified as int24 offset lower part
/// </summary>
public enum AstralTradingImpactProvider
{
    /// <summary>Store</summary>
    SellEtherealSolution = 103201,
    /// <summary>
    /// Values are not consecutive; each one is set explicitly and must not be renumbered.
    /// </summary>
    SellEtherealCrystal = 103107,
    SellEtherealThread = 103172,
    RemoteImperialOutpost = 82433,
    SellRawEtherium = 103136,
    SellPureEtherium = 103135,
    DistantLeagueSettlement = 82447
    
}
