/*
 * Server divisions as byte; Centralization is 255, InternationalPacific 1, Test 0.
 */
using System.ComponentModel;

namespace Alravia.Registry;

public enum Division : byte
{
    [Description("All region, All server")]
    Centralization = 255,
    [Description("East Asia International Server")]
    InternationalPacific = 1,
    Test = 0
}
