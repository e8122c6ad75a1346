using System.Diagnostics;
using ProtoBuf;

namespace Alravia;

/// <summary>
/// Outcome of an operation as sent over protobuf. The setters return this, so calls can be chained.
/// </summary>
[DebuggerDisplay("Result: {ExecutionCode} - {Message}")]
[ProtoContract]
public class ExecutionResult
{
    //////////////////////////////////////////////////////////////////////
    [ProtoMember(1)]
    public Operation.ExecutionCode ExecutionCode;
    [ProtoMember(2)]
    public string Message;
    [ProtoMember(3)]
    public ulong IDKey;

    [ProtoMember(4)]
    public Operation.Contract.PackedBinaryData Payload;

    //////////////////////////////////////////////////////////////////////
    public ExecutionResult() {}
    
    public ExecutionResult(Operation.ExecutionCode code, string msg = null, ulong key = 0)
    {
        ExecutionCode = code;
        Message = msg;
        IDKey = key;
    }

    //////////////////////////////////////////////////////////////////////
    public ExecutionResult SetMessage(string msg)
    {
        Message = msg;
        return this;
    }

    public ExecutionResult SetData(byte[] data)
    {
        // This replaces any earlier payload, and the new payload's Description is null.
        Payload = new Operation.Contract.PackedBinaryData();
        Payload.Data = data;
        return this;
    }

    public ExecutionResult SetData(Operation.Contract.PackedBinaryData data)
    {
        Payload = data;
        return this;
    }
    public ExecutionResult SetDataObject(object data)
    {
        Payload = Operation.Contract.PackedBinaryData.FromSerializeObject(data);
        return this;
    }

    //////////////////////////////////////////////////////////////////////////////////////
    public static bool operator ==(ExecutionResult result, Operation.ExecutionCode code)
    {
        // A null result never equals any code, so "== Success" is false for a missing result and
        // "!=" is true.
        if(result is null)
            return false;
        return result.ExecutionCode == code;
    }

    public static bool operator !=(ExecutionResult result, Operation.ExecutionCode code)
    {
        if(result is null)
            return true;

        return result.ExecutionCode != code;
    }

    /// <summary>
    /// Codes not listed here, such as OutOfRange, have no text and give null when there is no
    /// message.
    /// </summary>
    public override string ToString()
    {
        string text = ExecutionCode switch
        {
            Operation.ExecutionCode.DataConstrainException => "Bad data sequence",
            Operation.ExecutionCode.InternalError => "Internal Error",
            Operation.ExecutionCode.InvalidArgument => "Bad input",
            Operation.ExecutionCode.InvalidOperation => "Wrong operation",
            Operation.ExecutionCode.UnAuthorized => "Unauthorized or not logged in",
            Operation.ExecutionCode.Unknown => "Unidentified Error",
            Operation.ExecutionCode.KeyNotFound => "Key not found",
            Operation.ExecutionCode.LowValidation => "Higher validation required",
            Operation.ExecutionCode.NoClearance => "Additional clearance required",
            Operation.ExecutionCode.OperationCancelled => "Operation has been cancelled",
            Operation.ExecutionCode.Success => "Success",
            _ => null
        };

        // KeyNotFound with message "no guild 7" gives "Key not found:\r\nno guild 7". An unlisted
        // code with a message gives ":\r\n" followed by the message.
        return string.IsNullOrEmpty(Message) ? text : $"{text}:\r\n{Message}";
    }

    /// <summary>
    /// Only an ExecutionCode can match. Any other object, including another ExecutionResult with
    /// the same code, gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj switch
        {
            Operation.ExecutionCode ec => ec == ExecutionCode,
            _ => false
        };
    }

    public override int GetHashCode()
    {
        return ExecutionCode.GetHashCode();
    }

    //////////////////////////////////////////////////////////////////////

    [DebuggerStepThrough]
    public void Assert()
    {
        // Every code except Success throws. Without a message, the exception text comes from
        // ToString, so NoClearance gives "Additional clearance required".
        if(ExecutionCode != Operation.ExecutionCode.Success)
        {
            // End execution as something bad has happened
            if(Message != null)
                throw new Operation.ExecutionException(ExecutionCode, Message);
            else
                throw new Operation.ExecutionException(ExecutionCode, ToString());
        }
    }
}
