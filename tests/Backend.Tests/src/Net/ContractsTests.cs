using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Alravia;
using Alravia.Operation;
using Alravia.Operation.Contract;
using Alravia.Operation.Contract.Relay;
using Alravia.Registry;
using ProtoBuf;
using Xunit;

namespace Backend.Tests;

public class ContractsTests
{
    [Fact]
    public void ExecutionResultNamesEachCodeAndAssertsSuccess()
    {
        var texts = new Dictionary<ExecutionCode, string>
        {
            [ExecutionCode.DataConstrainException] = "Bad data sequence", [ExecutionCode.InternalError] = "Internal Error",
            [ExecutionCode.InvalidArgument] = "Bad input", [ExecutionCode.InvalidOperation] = "Wrong operation",
            [ExecutionCode.UnAuthorized] = "Unauthorized or not logged in", [ExecutionCode.Unknown] = "Unidentified Error",
            [ExecutionCode.KeyNotFound] = "Key not found", [ExecutionCode.LowValidation] = "Higher validation required",
            [ExecutionCode.NoClearance] = "Additional clearance required", [ExecutionCode.OperationCancelled] = "Operation has been cancelled",
            [ExecutionCode.Success] = "Success", [ExecutionCode.OutOfRange] = null,
        };
        foreach (var (code, text) in texts)
            Assert.Equal(text, new ExecutionResult(code).ToString());
        Assert.Equal("Key not found:\r\nno guild 7", new ExecutionResult(ExecutionCode.KeyNotFound, "no guild 7").ToString());

        var result = new ExecutionResult(ExecutionCode.Success);
        Assert.True(result == ExecutionCode.Success && result != ExecutionCode.Unknown);
        // Comparing a null result goes through the operators, not through Equals.
        Assert.False((ExecutionResult)null == ExecutionCode.Success);
        Assert.True((ExecutionResult)null != ExecutionCode.Success);
        result.Assert();
        Assert.Equal(new byte[] { 1, 2 }, result.SetData(new byte[] { 1, 2 }).Payload.Data);
        Assert.Equal("guild", result.SetDataObject(new IdString(4, "guild")).Payload.Deserialize<IdString>().Value);

        var failed = Assert.Throws<ExecutionException>(() => new ExecutionResult(ExecutionCode.NoClearance).Assert());
        // Without a message, the exception carries the code's ToString text.
        Assert.Equal((ExecutionCode.NoClearance, "Additional clearance required"), (failed.ErrorCode, failed.Message));
        Assert.Equal("why", Assert.Throws<ExecutionException>(() => new ExecutionResult(ExecutionCode.Unknown, "why").Assert()).Message);
    }

    [Fact]
    public void PackedBinaryDataCarriesATableOrAnObject()
    {
        var table = new DataTable();
        table.Columns.Add("Id", typeof(int));
        table.Columns.Add("Name", typeof(string));
        table.Rows.Add(1, "one");
        table.Rows.Add(2, "two");
        var copy = PackedBinaryData.FromDataTable(table).ToDataTable();
        // The unnamed table comes back named "Data".
        Assert.Equal("Data", copy.TableName);
        // Column types survive only through the schema carried in Description.
        Assert.Equal(typeof(int), copy.Columns["Id"].DataType);
        Assert.Equal(new object[] { 2, "two" }, copy.Rows[1].ItemArray);

        var avatar = PackedBinaryData.FromSerializeObject(new AvatarInfoLite { Id = 9, Name = "Ann", Clearance = Clearance.Leader }).Deserialize<AvatarInfoLite>();
        Assert.Equal((9u, "Ann", Clearance.Leader), (avatar.Id, avatar.Name, avatar.Clearance));
    }

    [Fact]
    public void SignedDataVerifiesOnlyUnchangedData()
    {
        using var rsa = RSA.Create(2048);
        var key = rsa.ExportParameters(false);
        var signed = SignedData.FromBytes(new byte[] { 1, 2, 3 }, rsa);
        Assert.True(signed.Verify((key.Exponent, key.Modulus)));
        // Changing one byte after signing makes Verify fail.
        signed.Data[1] = 9;
        Assert.False(signed.Verify((key.Exponent, key.Modulus)));
    }

    [Fact]
    public void CacheKeysItsDataAndRefreshes()
    {
        var cache = new Cache<uint, AvatarInfoLite>(new[] { new AvatarInfoLite { Id = 1, Name = "a" } }, "db", x => x.Id);
        Assert.Equal(("Avatar", "db", "a"), (cache.Name, cache.Source, cache[1].Name));
        Assert.Equal("Guild", new Cache<uint, IdString>().Name);
        Assert.Equal("Account", new Cache<uint, AccountInfoLite>().Name);
        Assert.Equal("", new Cache<uint, string>().Name);
        // A cache built just now counts as expired against a time one second later, but not
        // against one a minute earlier.
        Assert.True(cache.HasExpired(DateTime.UtcNow.AddSeconds(1)));
        Assert.False(cache.HasExpired(DateTime.UtcNow.AddMinutes(-1)));

        cache.Refresh(new[] { new AvatarInfoLite { Id = 2 }, new AvatarInfoLite { Id = 3 } }, x => x.Id);
        // Refresh replaces every entry, so id 1 is gone.
        Assert.Equal(new uint[] { 2, 3 }, cache.Values.Select(x => x.Id));
        var empty = new Cache<uint, AvatarInfoLite>();
        empty.Refresh(cache);
        // Refresh(cache) takes both the data and the timestamp of the source.
        Assert.True(empty.ContainsKey(3) && empty.Timestamp == cache.Timestamp);
    }

    [Fact]
    public async System.Threading.Tasks.Task ParamWraperBinarySplitsAStreamIntoChunks()
    {
        var data = new byte[150000];
        new Random(1).NextBytes(data);
        var chunks = new List<byte[]>();
        // The chunks are kept before any is sent, so each must hold its own data.
        await foreach (var chunk in ParamWraperBinary.FromStream(new BinaryReader(new MemoryStream(data))))
            chunks.Add(chunk.Data);
        // 150000 = 2 × 65535 + 18930.
        Assert.Equal(new[] { 65535, 65535, 18930 }, chunks.Select(c => c.Length));
        Assert.Equal(data, chunks.SelectMany(c => c));
    }

    [Fact]
    public void ParamGuildNeedsAGuildAndAValue()
    {
        Assert.True(new ParamGuild<string>(1, "x").IsValid());
        Assert.False(new ParamGuild<string>(0, "x").IsValid());
        Assert.False(new ParamGuild<string>(1, null).IsValid());
        // For a value type, zero counts as missing.
        Assert.False(new ParamGuild<int>(1, 0).IsValid());
    }

    [Fact]
    public void InfoLiteEqualsItsId()
    {
        var avatar = new AvatarInfoLite { Id = 5, Name = "a" };
        Assert.True(avatar.Equals(5u) && avatar.Equals(new AvatarInfoLite { Id = 5 }));
        // An AccountInfoLite with the same Id does not equal an avatar.
        Assert.False(avatar.Equals(null) || avatar.Equals(6u) || avatar.Equals(new AccountInfoLite { Id = 5 }));
        var account = new AccountInfoLite { Id = 5, TelegramId = 70 };
        Assert.True(account.Equals(5u) && account.Equals(70L) && account.Equals(new AccountInfoLite { Id = 5 }));
        // 5L is compared with TelegramId (70), not with Id, so it does not match.
        Assert.False(account.Equals(null) || account.Equals(5L) || account.Equals(avatar));
    }

    [Fact]
    public void ProtoSerializerPassesNullAndRoundTripsARecord()
    {
        // Null passes through unchanged in both directions.
        Assert.Null(ProtoSerializer.Serialize<IdString>(null));
        Assert.Null(ProtoSerializer.Deserialize<IdString>(null));
        Assert.Equal("x", ProtoSerializer.Deserialize<IdString>(ProtoSerializer.Serialize(new IdString(1, "x"))).Value);
    }

    [Fact]
    public void SurrogateUCCarriesAUnifiedCode()
    {
        var code = new UnifiedCode(2, DataResources.Ship, Division.InternationalPacific, 77);
        SurrogateUC surrogate = code;
        // The surrogate holds the packed form of the code.
        Assert.Equal(code.Pack(), surrogate.Value);
        Assert.Equal(code, (UnifiedCode)surrogate);
    }

    [Fact]
    public void GameChatAndClientStatusRoundTripThroughProtobuf()
    {
        var chat = new GameChat { Text = "hi all", ChannelType = 2, ChannelId = 8, ChannelHash = 9, TelegramUserId = 4, Entities = new[] { new GameChat.EntityFormat(0, 2, "https://example.org") } };
        var copy = ProtoSerializer.Deserialize<GameChat>(ProtoSerializer.Serialize(chat));
        Assert.Equal((chat.Text, chat.ChannelType, chat.ChannelId, chat.ChannelHash, chat.TelegramUserId), (copy.Text, copy.ChannelType, copy.ChannelId, copy.ChannelHash, copy.TelegramUserId));
        Assert.Equal((0, 2, "https://example.org"), (copy.Entities[0].Offset, copy.Entities[0].Length, copy.Entities[0].Url));
        var status = ProtoSerializer.Deserialize<GameChat.ClientStatus>(ProtoSerializer.Serialize(new GameChat.ClientStatus(4, 5, true)));
        Assert.Equal((4L, 5u, true), (status.TelegramId, status.AccountId, status.IsOnline));
    }
}
