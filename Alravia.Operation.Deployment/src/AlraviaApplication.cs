namespace Alravia.Operation.Deployment {
	/// <summary>
	/// The application a patch or version status belongs to, stored as one byte.
	/// </summary>
	internal enum AlraviaApplication : byte {
	}
}
