/*
 * Item lifecycle states; Consumed, 6, shares bits with Sold and Deleted.
 */
namespace Alravia.Registry;

public enum ItemStatus
{
    Invalid,
    Valid,
    Sold = 0b0010,
    Deleted = 0b0100,
    Consumed = 0b0110,
    Deactivated = 0b1000,
    Splitted = 128,
    Merged = 129
}
