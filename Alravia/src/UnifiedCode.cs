using System;
using System.Runtime.Serialization;
using Alravia.Registry;

namespace Alravia;

/// <summary>
/// Unified code made up from Book Id, Resource Id, Division Id and local Id of resource. <br/>
/// Packing structure: <br/>
/// <code>64 56 48 40 32 24 16 08 0                                                                  </code>
/// <code>-- -- -- -- -- -- -- -- ---------- ---------- ---------- ---------- ---------- ---------- - </code>
/// <code>FF RR FF DD DD DD DD DD Localized ResourcLocal resourc-- Book nb.- Book ID, Pack is Base36</code>
/// </summary>
[DataContract]
public struct UnifiedCode
{
    public byte Book;
    /// <summary> Which resources can contain this data </summary>
    public DataResources Resource;
    /// <summary> Division of id </summary>
    public Division Division;
    /// <summary> Key value (item id, guild inc ...) </summary>
    public ulong ID;

    /// <summary>
    /// Construct by reading code, support 1.3 code.
    /// </summary>
    /// <param name="code">Unified code string, raw form</param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public UnifiedCode(string code)
    {
        if (code == null || string.IsNullOrWhiteSpace(code)) throw new ArgumentNullException("Please fill Unified code");
        if (code.Length != 13 && code.Length != 15) throw new ArgumentException("This is not a UC");
        if (code[2] > '9' || code[2] < '0') throw new ArgumentException("This is not a UC");
        UInt64 a = 0;
        for (int i = 0; i < code.Length; i++)
        {
            // Dashes are skipped without being checked, so a 15-character code parses only if its
            // digits line up with the dash-free positions.
            if (code[i] != '-')
            {
                byte b = CharVal(code[i]);
                // Position 2 is always one decimal digit, not base-36, so the accumulator is
                // multiplied by 10 there to mirror ToString.
                if (i == 2) a = a * 10 + b;
                else if (code.Length == 13 && i == 4) a = a * 10 + b;
                else if (code.Length == 15 && i == 5) a = a * 10 + b;
                else a = a * 36 + b;
            }
        }

        // Low 43 bits are the key ID; above them sit 7 bits of division, 8 bits of resource, then
        // the book in the top bits.
        ID = a & 0x7FFFFFFFFFF;
        UInt64 temp = (a >> 43);
        Division = (Division)(temp & 0x7F);
        temp = (temp >> 7);
        Resource = (DataResources)(temp & 0xFF);
        // Book keeps whatever bits are left above resource; values past a byte are truncated by
        // the cast.
        Book = (byte)(temp >> 8);
    }
    /// <summary>
    /// Inverse of Pack: splits a packed value using the same 43/7/8 bit layout as the string
    /// constructor.
    /// </summary>
    public UnifiedCode(ulong packVal)
    {
        this.ID = packVal & 0x7FFFFFFFFFF;
        UInt64 temp = (packVal >> 43);
        Division = (Division)(temp & 0x7F);
        temp = (temp >> 7);
        Resource = (DataResources)(temp & 0xFF);
        Book = (byte)(temp >> 8);
    }
    public UnifiedCode(byte _book, DataResources _resID, Division _divID, ulong _keyData)
    {
        Book = _book;
        Resource = _resID;
        Division = _divID;
        ID = _keyData;
    }
    public string Description { get {
        if(!Enum.IsDefined(typeof(DataResources), Resource))
            return "Bad data, no resource for " + Resource.ToString();
        else return $"{Division} Division - {Resource}: {ID}";
        } }
    /// <summary>
    /// Pack UC into 60 Bits numeric.
    /// </summary>
    /// <returns>60 bits numeric value, might be Base36</returns>
    public UInt64 Pack(){ unchecked{
        // Column shifting
        return Book * 0x0400000000000000UL + (byte)Resource * 0x0004000000000000UL + (byte)Division * 0x0000080000000000UL + ID;
    } } // END
    /// <summary>
    /// Convert Packed UC (60 bits overview) into string, which is final format of User facing UC code.
    /// </summary>
    /// <returns>Packed UC code, in Base 36 string format</returns>
    public override string ToString()
    {
        UInt64 m = Pack();
        char[] c = new char[15];
        // Digits are produced least significant first, filling the array from the right, so the
        // last character is the lowest base-36 digit.
        for (int i = 14; i >= 0; i--)
        {
            // Positions 3 and 8 hold fixed dashes and consume no digit; the result is always 15
            // characters.
            if (i == 3 || i == 8) c[i] = '-';
            else
            {
                char wr;
                // Indices 2 and 5 take a decimal digit, matching the decimal positions the parsing
                // constructor expects.
                if (i == 5 || i == 2)
                {
                    wr = CharText((byte)(m % 10));
                    m = m / 10;
                }
                else
                {
                    wr = CharText((byte)(m % 36));
                    m = m / 36;
                }
                c[i] = wr;
            }
        }
        return new string(c);

    }
    static byte CharVal(char c)
    {
        if (c >= '0' && c <= '9')
            return (byte)(c - '0');
        if (c >= 'A' && c <= 'Z') {
            return (byte)(c + 10 - 'A');
        }
        // Lowercase letters are rejected, so codes must be upper case.
        throw new ArgumentOutOfRangeException("Invalid character: " + c);
    }
    static char CharText(byte b)
    {
        if (b < 10)
            return (char)(b + '0');
        return (char)(b - 10 + 'A');
    }
    /// <summary>
    /// Validate whether string is UC code.
    /// </summary>
    /// <param name="code">String representation to check</param>
    /// <returns>True whether format is valid</returns>
    public static bool Check(string code)
    {
        if (code.Length != 13 && code.Length != 15) return false;
        if (code[2] > '9' || code[2] < '0') return false;
        if (code.Length == 15)
        {
            if (code[3] != '-' || code[8] != '-') return false;
            if (code[5] > '9' || code[5] < '0') return false;
        }
        if (code.Length == 13)
        {
            if (code[4] > '9' || code[4] < '0') return false;
        }
        return true;
    }

}
