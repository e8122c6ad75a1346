/*
 * Byte trust levels rising from Invalid 0 to Essential 255.
 */
namespace Alravia.Registry;

public enum Validation : byte
{
    Invalid = 0,
    Banned = 1,
    Spammer,
    Commoner = 100,
    Validated = 120,
    Trusted = 150,
    Essential = 255
}
