using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using ProtoBuf;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Configuration;

namespace Alravia.Operation.Contract;

/////////////////////////////////////////////////////////////////////////////////////////////////
[ProtoContract]
public class AvatarInfoLite
{
    [ProtoMember(1)]
    public uint Id;
    [ProtoMember(2)]
    public string Name;
    [ProtoMember(3)]
    public uint GuildId;
    [ProtoMember(4)]
    public Registry.Clearance Clearance;

    public override string ToString() => Name;

    /// <summary>
    /// Equality and the hash use Id only, so Name, GuildId and Clearance never affect a match. A
    /// bare uint is matched as an id.
    /// </summary>
    public override bool Equals(object obj)
    {
        if(obj is null)
            return false;
        if(obj is uint num)
            return Id == num;

        return obj is AvatarInfoLite avatar && Id == avatar.Id;
    }

    public override int GetHashCode() => (int)Id;
}

[ProtoContract]
public class AccountInfoLite
{
    [ProtoMember(1)]
    public uint Id;
    [ProtoMember(2)]
    public long TelegramId;
    [ProtoMember(3)]
    public string Name;
    [ProtoMember(4)]
    public Registry.Validation Validation;

    public override string ToString() => Name;

    public override bool Equals(object obj)
    {
        if(obj is null)
            return false;
        // A uint is compared with Id and a long with TelegramId. So an account with Id 5 and
        // TelegramId 70 equals 5u and 70L, but not 5L.
        if(obj is uint num)
            return Id == num;
        if(obj is long val)
            return TelegramId == val;

        return obj is AccountInfoLite account && Id == account.Id;
    }

    public override int GetHashCode() => (int)Id;
}

//////////////////////////////////////////////////////////////////////////////////////////
[ProtoContract]
public class IdString<T>
{
    [ProtoMember(1)]
    public T Id;
    [ProtoMember(2)]
    public string Value;

    public IdString() {}

    public IdString(T id, string value)
    {
        Id = id;
        Value = value;
    }

    public override string ToString() => Value;
}

[ProtoContract]
public class IdString
{
    [ProtoMember(1)]
    public uint Id;
    [ProtoMember(2)]
    public string Value;

    public IdString() {}

    public IdString(uint id, string value)
    {
        Id = id;
        Value = value;
    }

    public override string ToString() => Value;
}

/// <summary>
/// A keyed snapshot stamped with the UTC time it was built. ICommonContract returns one for each of
/// avatars, accounts and guilds.
/// </summary>
[ProtoContract]
public class Cache<K, T> 
{
    [ProtoMember(1)]
    public DateTime Timestamp { get; private set; }
    [ProtoMember(2)]
    public string Source { get; private set; }
    [ProtoMember(3, IsRequired = true)]
    public Dictionary<K, T> Data;

    public Cache()
    {
        // The default DateTime is MinValue, so an empty cache counts as expired against any later
        // time.
        Timestamp = new DateTime();
        Data = new();
    }

    public Cache(IEnumerable<T> data, string source, Func<T, K> keySelector)
    {
        Timestamp = DateTime.UtcNow;
        // ToDictionary throws when two items give the same key or when keySelector returns null.
        Data = data.ToDictionary(keySelector, x=>x);
        Source = source;
    }

    /// <summary>
    /// Only these three value types have a name. Any other T gives an empty string.
    /// </summary>
    public string Name
    {
        get {
            Type t = typeof(T);
            if(t == typeof(AvatarInfoLite))
                return "Avatar";
            if(t == typeof(IdString))
                return "Guild";
            if(t == typeof(AccountInfoLite))
                return "Account";

            return string.Empty;
        }
    }

    public int Size => Data.Count;
    public ICollection<T> Values => Data.Values;

    public T this[K key] => Data[key];

    public bool ContainsKey(K key) => Data.ContainsKey(key);
    public bool TryGetValue(K key, [MaybeNullWhen(false)] out T value) => Data.TryGetValue(key, out value);
    public IEnumerator<KeyValuePair<K, T>> GetEnumerator() => ((IDictionary<K, T>)Data).GetEnumerator();

    /// <summary>
    /// The cache is expired only when it was stamped strictly before val. Stamps are UTC, so val
    /// should be a UTC time as well.
    /// </summary>
    public bool HasExpired(DateTime val) => Timestamp < val;

    public void Refresh(IEnumerable<T> data, Func<T, K> keySelector)
    {
        Timestamp = DateTime.UtcNow;
        Data = data.ToDictionary(keySelector, x=>x);

    }

    /// <summary>
    /// This takes target's dictionary itself rather than a copy, so later changes to one show in
    /// the other. Source is left unchanged.
    /// </summary>
    public void Refresh(Cache<K, T> target)
    {
        Data = target.Data;
        Timestamp = target.Timestamp;
    }
}

/////////////////////////////////////////////////////////////////////////////////////////////////
[ProtoContract]
public class SignedData
{
    [ProtoMember(1)]
    public uint TypeId;
    [ProtoMember(2)]
    public uint Signer;
    [ProtoMember(3)]
    public byte[] Data;
    [ProtoMember(4)]
    public byte[] Signature;
    [ProtoMember(5)]
    public Guid LockKey;
    [ProtoMember(6)]
    public DateTime Timestamp;
    [ProtoMember(7)]
    public Registry.Division Division;
    [ProtoMember(8)]
    public byte[] SignerName;

    /// <summary>
    /// Signs a SHA-256 hash of data with PKCS#1 v1.5 padding. Only Data and Signature are set;
    /// every other field keeps its default.
    /// </summary>
    public static SignedData FromBytes(byte[] data, RSA privateKey)
    {
        var hashedData = SHA256.HashData(data);

        var signedData = new SignedData {
            Data = data
        };
        
        var formatter = new RSAPKCS1SignatureFormatter(privateKey);
        formatter.SetHashAlgorithm("SHA256");
        signedData.Signature = formatter.CreateSignature(hashedData);

        return signedData;
    }

    /// <summary>
    /// The public key is rebuilt from the exponent and modulus alone. The result is false once Data
    /// differs by even one byte from what was signed.
    /// </summary>
    public bool Verify((byte[] exponent, byte[] modulus) key)
    {
        using var rsa = RSA.Create();

        var rsaParameters = new RSAParameters
        {
            Exponent = key.exponent,
            Modulus = key.modulus
        };

        rsa.ImportParameters(rsaParameters);

        var deformatter = new RSAPKCS1SignatureDeformatter(rsa);
        deformatter.SetHashAlgorithm("SHA256");
        var hashedData = SHA256.HashData(Data);
        
        return deformatter.VerifySignature(hashedData, Signature);
    }
}
////////////////////////////////////////////////////////////////////////////////////////
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false )]
public sealed class KnownTypeIdAttribute : Attribute
{
    public uint Id;
    public KnownTypeIdAttribute(uint id)
    {
        Id = id;
    }
}

[ProtoContract]
[KnownTypeId(66100)]
public class PackedBinaryData
{
    [ProtoMember(1, IsRequired=true, IsPacked=true)]
    public byte[] Data;
    [ProtoMember(2)]
    public string Description;
    //------------------------------------------------------------------
    [DebuggerStepThrough]
    public DataTable ToDataTable() => FastDeserialize(Data, Description);
    //------------------------------------------------------------------
    [DebuggerStepThrough]
    public static PackedBinaryData FromDataTable(DataTable dt)
    {
        // The caller's unnamed table is renamed to "Data" in place, because writing a DataTable as
        // XML fails when it has no name.
        var seri = new PackedBinaryData();
        string schema = "";
        if(string.IsNullOrEmpty(dt.TableName))
            dt.TableName = "Data";
        seri.Data = FastSerialize(dt, out schema);
        seri.Description = schema;

        return seri;
    }
    //------------------------------------------------------------------
    [DebuggerStepThrough]
    public static PackedBinaryData FromSerializeObject(object obj)
    {
        var result = new PackedBinaryData();
        using(var stream = new MemoryStream())
        {
            Serializer.Serialize(stream, obj);
            result.Data = stream.ToArray();
        }
        return result;
    }

    //------------------------------------------------------------------
    [DebuggerStepThrough]
    public T Deserialize<T>()
    {
        using var stream = new MemoryStream(Data);

        return Serializer.Deserialize<T>(stream);        
    }

    //------------------------------------------------------------------
    [DebuggerStepThrough]
    private static byte[] FastSerialize(DataTable tbl, out string tableSchema)
    {
        //Serialize our rows without the schema
        using var ms = new MemoryStream();
        // Rows and schema are kept apart: Data holds only the XML rows, and Description holds the
        // XSD needed to read them back.
        tbl.WriteXml(ms, XmlWriteMode.IgnoreSchema);
        //Serialize our schema
        var sb = new StringBuilder();
        tbl.WriteXmlSchema(new StringWriter(sb));
        tableSchema = sb.ToString();

        return ms.ToArray();
    }
     //------------------------------------------------------------------
    [DebuggerStepThrough]
    private static DataTable FastDeserialize(byte[] serializedData, string tableSchema)
    {
        // The schema is read before the rows so that the columns exist with their types, e.g. an
        // int column comes back as int. Constraints are checked when loading ends, and that step
        // throws if the loaded rows break them.
        DataTable _dt = new DataTable();

        _dt.ReadXmlSchema(new StringReader(tableSchema));
        //Start loading data
        _dt.BeginLoadData();
        //Fill in all our data
        using (var ms = new MemoryStream(serializedData))
            _dt.ReadXml(ms);
        //End the load

        _dt.EndLoadData();

        return _dt;
    }
}
/////////////////////////////////////////////////////////////////////////////////////////
[ProtoContract]
public class ParamWraper<T>
{
    [ProtoMember(1)]
    public T Value;
    public ParamWraper() {}
    public ParamWraper(T value)
    {
        Value = value;
    }

    public override string ToString() => $" Val: {Value}";
}

/////////////////////////////////////////////////////////////////
[ProtoContract]
public class ParamGuild<T>
{
    [ProtoMember(1)]
    public T Value;
    [ProtoMember(2)]
    public uint GuildId;
    public ParamGuild() {}
    public ParamGuild(uint gId, T value)
    {
        Value = value;
        GuildId = gId;
    }

    /// <summary>
    /// Zero, false and other defaults of a value type count as missing, so ParamGuild&lt;int&gt;(1,
    /// 0) is invalid. For a string, only null is missing.
    /// </summary>
    public bool IsValid()
    {
        if(GuildId == 0)
            return false;
        if(Value == null || Value.Equals(default(T)))
            return false;

        return true;
    }

    public override string ToString() => $"Guild: {GuildId} Val: {Value}";
}
/////////////////////////////////////////////////////////////////////
[ProtoContract]
public class ParamWraperBinary
{     
    [ProtoMember(1, IsPacked =true)] 
    public byte[] Data;
    public ParamWraperBinary() {}
    public ParamWraperBinary(byte[] _data)
    {
        Data = _data;
    }
    ///////////////////////////////////////////////////////////////
    // Creates multiple smaller packets of up to 64KB from a binary reader
    public static async IAsyncEnumerable<ParamWraperBinary> FromStream(BinaryReader reader)
    {
        // Chunks are 65535 bytes, one byte under 64 KiB. 150000 bytes give chunks of 65535, 65535
        // and 18930.
        int unit = 65535;

        int len = 0;

        do {
            // Each chunk gets its own buffer, as a caller may keep it after the next read.
            var array = new byte[unit];

            // Read may return fewer bytes than asked before the stream ends, so only a read of 0
            // stops the loop.
            len = reader.Read(array, 0, array.Length);
            if(len == 0) break;
            // A short read is trimmed, so Data.Length always equals the number of bytes read.
            if(len < unit)
            {
                byte[] data = new byte[len];
                Array.Copy(array, data, len);
                array = data;
            }

            yield return new ParamWraperBinary(array);
        } while(true);

        // This is reached only after the last chunk, so every read before it runs synchronously.
        await Task.Yield();
    }
}

////////////////////////////////////////////////////////////////////
[ProtoContract]
public class ParamSearchDateRange<T> where T: struct
{
    [ProtoMember(1)]
    public byte SearchType;
    [ProtoMember(2)]
    public T SearchData;
    [ProtoMember(3)]
    public DateTime? StartTime;
    [ProtoMember(4)]
    public DateTime? EndTime;
    public ParamSearchDateRange() {}
}
////////////////////////////////////////////////////////////////////
[Service]
public interface ICommonContract
{
    ValueTask<Cache<uint, AvatarInfoLite>> GetAllAvatars(CallContext context = default);
    ValueTask<Cache<uint, AccountInfoLite>> GetAllUsers(CallContext context = default);
    ValueTask<Cache<uint, IdString>> GetAllGuilds(CallContext context = default);

}
