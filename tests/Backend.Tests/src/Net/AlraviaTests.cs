using System;
using System.Linq;
using Alravia;
using Alravia.Registry;
using Xunit;

namespace Backend.Tests;

public class AlraviaTests
{
    [Fact]
    public void UnifiedCodeReadsBothFormsAndPacks()
    {
        var code = new UnifiedCode(3, DataResources.Guild, Division.InternationalPacific, 123456789);
        var text = code.ToString();
        // The full text is 15 characters with its dashes. Check also accepts it with the dashes
        // removed.
        Assert.Equal(15, text.Length);
        Assert.True(UnifiedCode.Check(text));
        var shortText = text.Replace("-", "");
        Assert.True(UnifiedCode.Check(shortText));
        foreach (var parsed in new[] { new UnifiedCode(text), new UnifiedCode(shortText), new UnifiedCode(code.Pack()) })
            Assert.Equal(code, parsed);
        Assert.Equal("InternationalPacific Division - Guild: 123456789", code.Description);
        // A resource value with no name gives an error text rather than an exception.
        Assert.Equal("Bad data, no resource for 50", new UnifiedCode(3, (DataResources)50, Division.Test, 1).Description);
    }

    [Fact]
    public void UnifiedCodeRefusesBadText()
    {
        var text = new UnifiedCode(3, DataResources.Avatar, Division.Test, 35).ToString();
        Assert.Throws<ArgumentNullException>(() => new UnifiedCode(null));
        Assert.Throws<ArgumentNullException>(() => new UnifiedCode("   "));
        // Dropping the last character is refused as too short. Putting a "z" in its place is
        // refused as out of range.
        Assert.Throws<ArgumentException>(() => new UnifiedCode(text[..14]));
        Assert.False(UnifiedCode.Check(text[..14]));
        Assert.Throws<ArgumentOutOfRangeException>(() => new UnifiedCode(text[..14] + "z"));
        // An "X" at index 2, 3 or 5 makes Check fail.
        Assert.False(UnifiedCode.Check(text[..2] + "X" + text[3..]));
        Assert.False(UnifiedCode.Check(text[..5] + "X" + text[6..]));
        Assert.False(UnifiedCode.Check(text[..3] + "X" + text[4..]));
    }

    [Fact]
    public void DefaultClearanceGivesEachRankItsPermissions()
    {
        var byRank = Constant.GetDefaultClearance().ToLookup(p => p.Item1, p => p.Item2);
        // There are fifteen rank-permission pairs in all. Leader's pairs combine into seven flags.
        Assert.Equal(15, byRank.Sum(g => g.Count()));
        Assert.Equal(Clearance.Authority | Clearance.Manager | Clearance.Helper | Clearance.QuestClearance | Clearance.BanMember | Clearance.BuyItem | Clearance.MuteAvatar,
            byRank[Clearance.Leader].Aggregate((a, b) => a | b));
        // The sequence comparison also checks the order in which each rank's permissions are
        // listed.
        Assert.Equal(new[] { Clearance.Manager, Clearance.Helper, Clearance.BuyItem, Clearance.QuestClearance }, byRank[Clearance.Treasurer]);
        Assert.Equal(new[] { Clearance.Manager, Clearance.Helper, Clearance.QuestClearance }, byRank[Clearance.SeniorOfficer]);
        Assert.Equal(new[] { Clearance.Helper }, byRank[Clearance.JuniorOfficer]);
    }
}
