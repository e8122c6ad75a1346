using System.ComponentModel;

namespace Alravia.Registry;

/// <summary>
/// Values 4 and 5 are not assigned; Finish is fixed at 6 so the states that follow it keep their
/// numbers.
/// </summary>
public enum GuildTaskStatus : byte
{
    /// <summary>Created, awaiting process</summary>
    [Description("Created, awaiting process")]
    Created = 1,
    /// <summary>Guild has accepted quest and starting</summary>
    [Description("Guild has accepted quest and starting")]
    Started,
    /// <summary>Task halted</summary>
    [Description("Task halted")]
    Pause,
    /// <summary>Done</summary>
    [Description("Done")]
    Finish = 6,
    /// <summary>Aborted, denied</summary>
    [Description("Aborted, denied")]
    Cancel,
    /// <summary>Child Task finished, distinguish from Main task</summary>
    [Description("Child Task finished, distinguish from Main task")]
    ChildFinish,
    /// <summary>Task failed, abort by system</summary>
    [Description("Task failed, abort by system")]
    Failed,

    /// <summary>
    /// Values from 250 up mark progress and system events rather than a lifecycle state.
    /// </summary>
    Step = 250, // Progress
    Value,
    /// <summary>Force additional object</summary>
    [Description("Force additional object")]
    ForceAdditionalObject = 253,
    /// <summary>Bonus offer</summary>
    [Description("Bonus offer")]
    BonusObjectOffer,
    /// <summary>System Initializing task</summary>
    [Description("System Initializing task")]
    Initialize = 255
}
