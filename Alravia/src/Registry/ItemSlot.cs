/*
 * Places an item can sit, as bytes 0 to 9 with display names in Description; Undefined is zero, so
 * an unset slot reads as Not placed.
 */
using System.ComponentModel;

namespace Alravia.Registry;

public enum ItemSlot : byte
{
    [Description("Not placed")]
    Undefined,
    [Description("Primary Dress")]
    PrimaryDress,
    [Description("Secondary Dress")]
    SecondaryDress,
    [Description("Item Bag")]
    ItemBag,
    [Description("Deposit Box")]
    Deposit,
    [Description("Bag Overflow")]
    Overflow,
    [Description("Stable")]
    Bestiary,
    [Description("Wardrobe")]
    Checkroom,
    [Description("Device Bag")]
    DeviceBag,
    [Description("Wearing Costume")]
    LifeStyle
}
