using System;

namespace Alravia.Operation;

/// <summary>
/// To indicate that there is exception thrown by execution of command and can be handled by outer object to regulate execution.
/// </summary>
public class ExecutionException : Exception
{
    /// <summary>
    /// Lets a caller branch on the failure kind without parsing the message.
    /// </summary>
    public ExecutionCode ErrorCode { get; private set; }
    public ExecutionException(ExecutionCode executionCode, string message) : base(message)
    {
        ErrorCode = executionCode;
    }
}
