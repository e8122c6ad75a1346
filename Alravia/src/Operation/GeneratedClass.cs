using System;

namespace Alravia.Operation;

public enum ExecutionType : byte
{
    Undefined = 0,
    Insert,
    Update,
    Delete,
    SubCommand = 255
}
public enum ExecutionCode : byte
{
    /// <summary>
    /// Success is 0xFF rather than 0, so a default or zeroed code reads as Unknown, never as
    /// success.
    /// </summary>
    Unknown = 0, Success = 0xFF,
    InvalidArgument = 1, InvalidOperation, UnAuthorized, KeyNotFound, NoClearance, LowValidation,
    /// <summary> Cancelled, aborted or not completed </summary>
    OperationCancelled,
    OutOfRange,
    /// <summary>
    /// Values 9 to 15 are not assigned.
    /// </summary>
    DataConstrainException = 16,
    InternalError = 0xF0
}
/// <summary>
/// Maps a field or property to a target column; one per member.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class GeneratedClassAttribute : Attribute
{
    /// <summary>
    /// The target column name (Deflect Name for auto convert).
    /// </summary>
    public string Field;
    public string Name;
    /// <summary>
    /// Name is optional and stays null when not given.
    /// </summary>
    public GeneratedClassAttribute(string field, string name = null)
    {
        Field = field;
        Name = name;
    }
}
