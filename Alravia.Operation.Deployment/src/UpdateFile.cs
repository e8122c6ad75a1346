using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using ProtoBuf;
using System.Diagnostics;

namespace Alravia.Operation.Deployment {
	[ProtoContract(), DebuggerDisplay("Update Item file: {Path}")]
	class UpdateFile {
		[ProtoMember(1, IsPacked = true)]
		public byte[] Hash;
		[ProtoMember(2)]
		public string Path;
		[ProtoMember(3)]
		public float Size;
		[ProtoMember(4)]
		public FileType Type;

		public override bool Equals(object obj) {
			UpdateFile o = obj as UpdateFile;

			if(o == null)
				return false;

			// Size is left out of equality, so two entries with the same hash, path and type match
			// even if their sizes differ.
			return ByteArrayEx.ByteArrayCompare(o.Hash, Hash) && o.Path == Path && Type == o.Type;
		}

		public override int GetHashCode() {
			int hash = 0x0000E2C1;

			// Hash, Path and Type must all be set before use as a key; a null Hash or Path throws
			// here.
			for(int i = 0; i < Hash.Length; i++)
				hash = (hash ^ Hash[i]) * 0x0000470F;

			hash = hash * 0x0000470F + Type.GetHashCode();
			hash = hash * 0x0000470F + Path.GetHashCode();

			return hash;
		}

		public override String ToString() {
			return Path;
		}

		/// <summary>
		/// Values of 1024 or less still print in KB, so 512 bytes prints "0.50 KB"; exactly 1048576
		/// prints "1024.00 KB" because the checks are strictly greater.
		/// </summary>
		public static string FormatLengthByte(float speed) {
			if(speed > 1024 * 1024 * 1024)
				return (speed / 1024 / 1024 / 1024).ToString("0.00") + " GB";
			if(speed > 1024 * 1024)
				return (speed / 1024 / 1024).ToString("0.00") + " MB";
			return (speed / 1024).ToString("0.00") + " KB";
		}

		[Flags]
		internal enum FileType : byte {
			Ignore = 0,
			[Description("Common File")]
			CommonFile = 1,
			[Description("Patch Item")]
			PatchItem = 2,
			[Description("Application Data File")]
			DataFile = 4,
			[Description("Application Config")]
			ConfigFile = 8
		}
	}

	static class ByteArrayEx {
		[System.Runtime.InteropServices.DllImport("msvcrt.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		internal static extern int memcmp(byte[] b1, byte[] b2, long count);

		/// <summary>
		/// The length check runs first so memcmp never reads past either buffer; a null array
		/// throws before the native call.
		/// </summary>
		internal static bool ByteArrayCompare(this byte[] b1, byte[] b2) {
			// Validate buffers are the same length.
			// This also ensures that the count does not exceed the length of either buffer.  
			return b1.Length == b2.Length && memcmp(b1, b2, b1.Length) == 0;
		}
	}

	struct VersionStatus {
		public AlraviaApplication Application;
		public DateTime Timestamp;

		/// <summary>
		/// The version argument is taken as DateTime ticks, not as a packed ModuleVersion.
		/// </summary>
		public VersionStatus(byte app, long version) {
			Application = (AlraviaApplication)app;
			Timestamp = new DateTime(version);
		}
	}

	[ProtoContract(), DebuggerDisplay("{Major}.{Minor}.{Build}.{Revision}")]
	internal class ModuleVersion : IComparable<ModuleVersion>, IComparable<Version> {
		[ProtoMember(1)]
		private Int32 Value;

		public byte Major { get; private set; }
		public byte Minor { get; private set; }
		public byte Build { get; private set; }
		public byte Revision { get; private set; }

		ModuleVersion() { }

		public ModuleVersion(Int32 _value) {
			Value = _value;
			Byte[] val = BitConverter.GetBytes(_value);
			Revision = val[0];
			Build = val[1];
			Minor = val[2];
			Major = val[3];
		}

		public ModuleVersion(String _version) {
			// Strings shorter than three characters cannot hold "a.b"; a missing component, a
			// non-numeric or an above-255 part is reported as a parse failure below.
			if(_version == null || _version.Length < 3)
				throw new ArgumentException("Bad format of version");

			String[] components = _version.Split('.');
			try {
				Major = Convert.ToByte(components[0]);
				Minor = Convert.ToByte(components[1]);
				if(components.Length > 2)
					Build = Convert.ToByte(components[2]);
				if(components.Length > 3)
					Revision = Convert.ToByte(components[3]);
				// Rebuild the packed value in the same byte order the Int32 constructor reads;
				// Build and Revision default to zero when the string has only two parts.
				Value = BitConverter.ToInt32(new byte[] { Revision, Build, Minor, Major }, 0);
			}
			catch(Exception e) when(e is IndexOutOfRangeException || e is FormatException || e is OverflowException) {
				throw new ArgumentException("Unable to parse to version: " + _version);
			}
		}

		/// <summary>
		/// Only Value is serialized, so the component bytes must be rebuilt after deserialization
		/// or they would all read zero.
		/// </summary>
		[ProtoAfterDeserialization]
		void OnDeserialized(System.Runtime.Serialization.StreamingContext context) {
			Byte[] val = BitConverter.GetBytes(Value);
			Revision = val[0];
			Build = val[1];
			Minor = val[2];
			Major = val[3];
		}

		#region IComparable Members

		public Int32 CompareTo(ModuleVersion other) {
			return Value.CompareTo(other.Value);
		}

		/// <summary>
		/// The Version is parsed through its string form, so any part above 255 makes the
		/// constructor throw.
		/// </summary>
		public Int32 CompareTo(Version other) {
			return Value.CompareTo(new ModuleVersion(other.ToString()).Value);
		}

		#endregion

		public override String ToString() {
			String toRet = Major.ToString() + "." + Minor.ToString();
			if(Build > 0 || Revision > 0)
				toRet += "." + Build.ToString();
			if(Revision > 0)
				toRet += "." + Revision.ToString();
			return toRet;
		}

		public override bool Equals(object obj) {
			if(obj is UInt32 valueToCompare) {
				return Value == valueToCompare;
			}
			else {
				ModuleVersion v = obj as ModuleVersion;
				return ((object)v != null) && (Value == v.Value);
			}
		}

		public static bool operator >(ModuleVersion v1, ModuleVersion v2) {
			return v1.Value > v2.Value;
		}

		public static bool operator <(ModuleVersion v1, ModuleVersion v2) {
			return v1.Value < v2.Value;
		}

		public static bool operator ==(ModuleVersion v1, ModuleVersion v2) {
			return !(v1 != v2);
		}

		public static bool operator !=(ModuleVersion v1, ModuleVersion v2) {
			if((object)v1 == null && (object)v2 != null)
				return true;
			if((object)v1 != null && (object)v2 == null)
				return true;
			if((object)v1 == null && (object)v2 == null)
				return false;
			return !(v1.Value == v2.Value);
		}

		public static ModuleVersion operator ++(ModuleVersion _version) {
			int value = _version.Value;
			value++;
			ModuleVersion ver = new ModuleVersion(value);
			// The step skips any version whose revision byte would be 13, 49 or 53 by adding one
			// more; a single extra step suffices because none of these values are adjacent.
			if(ver.Revision == 13 || ver.Revision == 49 || ver.Revision == 53) {
				value++;
				return new ModuleVersion(value);
			}
			return ver;
		}

		/// <summary>
		/// Steps down the way ++ steps up, skipping revisions 13, 49 and 53, so ++ then -- returns
		/// the start.
		/// </summary>
		public static ModuleVersion operator --(ModuleVersion _version) {
			int value = _version.Value;
			value--;
			ModuleVersion ver = new ModuleVersion(value);
			if(ver.Revision == 13 || ver.Revision == 49 || ver.Revision == 53) {
				value--;
				return new ModuleVersion(value);
			}
			return ver;
		}

		public int Pack() {
			return Value;
		}

		public override int GetHashCode() {
			return Value;
		}
	}

	[ProtoContract(), DebuggerDisplay("{Type} PatchFile for {Application} v.{Version}: {Path}")]
	struct PatchFile {

		[ProtoMember(1)]
		public UpdateFile.FileType Type { get; set; }
		[ProtoMember(2)]
		public AlraviaApplication Application { get; set; }
		[ProtoMember(3)]
		public string Path { get; set; }
		[ProtoMember(4)]
		public ModuleVersion Version { get; set; }

		[ProtoMember(5)]
		public DateTime BuildTime { get; set; }

		[ProtoMember(6)]
		public List<UpdateFile> Files { get; set; }

		[ProtoMember(7)]
		public float Size { get; set; }

		[ProtoMember(8)]
		public PackageType Packaging { get; set; }

		[ProtoIgnore]
		public int FileCount => Files.Count;

		public override bool Equals(object obj) {
			if(!(obj is PatchFile pFile))
				return false;

			// Equality uses version, type and application only; the file list and path are
			// compared in SameContent instead.
			return pFile.Version == Version && pFile.Type == Type && pFile.Application == Application;
		}

		public bool SameContent(PatchFile other) {
			// A patch whose type is Ignore (zero) never shares content with another.
			if(other.Type == 0 || other.Type != Type)
				return false;

			// Every file here must exist in the other list and every file there in this one.
			foreach(var file in Files) {
				if(!other.Files.Any(x => x.Equals(file)))
					return false;
			}
			foreach(var file in other.Files) {
				if(!Files.Any(x => x.Equals(file)))
					return false;
			}

			if(Packaging != other.Packaging)
				return false;

			if((Packaging & PackageType.Split) == PackageType.Split) {
				// Split packages must also carry the same "_part" suffix; a path without "_part"
				// makes IndexOf return -1 and Substring throw.
				if(Path.Substring(Path.IndexOf("_part")) != other.Path.Substring(other.Path.IndexOf("_part")))
					return false;
			}

			return true;
		}

		public override int GetHashCode() {
			int hash = 0x000008CB;
			// Version must be non-null, since Pack is called on it.
			hash = (hash * 0x000015B5 + Version.Pack()) * 0x000015B5 + Application.GetHashCode();
			hash = hash * 0x000015B5 + Type.GetHashCode();
			return hash;
		}

		[Flags]
		public enum PackageType : byte {
			Zip = 0x01,
			NoZip = 0x02,
			Whole = 0x04,
			Split = 0x08
		}
	}

	static class QueueExecutor {
		internal class TaskQueue : TaskScheduler {
			/// <summary>Whether the current thread is processing work items.</summary>
			[ThreadStatic]
			private static bool _currentThreadIsProcessingItems;
			/// <summary>The list of tasks to be executed.</summary>
			private readonly LinkedList<Task> _tasks = new LinkedList<Task>(); // protected by lock(_tasks)
			/// <summary>The maximum concurrency level allowed by this scheduler.</summary>
			private readonly int _maxDegreeOfParallelism;
			/// <summary>The number of delegates queued or running on the thread pool.</summary>
			private int _delegatesQueuedOrRunning = 0; // protected by lock(_tasks)

			/// <summary>
			/// Initializes an instance of the TaskQueue class with the
			/// specified degree of parallelism.
			/// </summary>
			/// <param name="maxDegreeOfParallelism">The maximum degree of parallelism provided by this scheduler.</param>
			public TaskQueue(int maxDegreeOfParallelism) {
				if(maxDegreeOfParallelism < 1) {
					throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
				}

				_maxDegreeOfParallelism = maxDegreeOfParallelism;
			}

			/// <summary>Queues a task to the scheduler.</summary>
			/// <param name="task">The task to be queued.</param>
			protected sealed override void QueueTask(Task task) {
				lock(_tasks) {
					_tasks.AddLast(task);
					// At most the configured number of pool workers drain the list; later tasks
					// wait in the list for a running worker to pick them up.
					if(_delegatesQueuedOrRunning < _maxDegreeOfParallelism) {
						++_delegatesQueuedOrRunning;
						NotifyThreadPoolOfPendingWork();
					}
				}
			}

			/// <summary>
			/// Informs the ThreadPool that there's work to be executed for this scheduler.
			/// </summary>
			private void NotifyThreadPoolOfPendingWork() {
				System.Threading.ThreadPool.UnsafeQueueUserWorkItem(_ => {
					_currentThreadIsProcessingItems = true;
					try {
						while(true) {
							Task item;
							lock(_tasks) {
								if(_tasks.Count == 0) {
									// The count is lowered under the same lock that QueueTask
									// checks, so a task added right now either sees a free slot or
									// is seen by this worker before it exits.
									--_delegatesQueuedOrRunning;
									break;
								}

								item = _tasks.First.Value;
								_tasks.RemoveFirst();
							}

							TryExecuteTask(item);
						}
					}
					finally { _currentThreadIsProcessingItems = false; }
				}, null);
			}

			/// <summary>Attempts to execute the specified task on the current thread.</summary>
			/// <param name="task">The task to be executed.</param>
			/// <param name="taskWasPreviouslyQueued"></param>
			/// <returns>Whether the task could be executed on the current thread.</returns>
			protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) {
				// Inlining is allowed only on this scheduler's own workers, so outside threads
				// cannot exceed the concurrency limit.
				if(!_currentThreadIsProcessingItems)
					return false;
				if(taskWasPreviouslyQueued)
					return TryDequeue(task) && TryExecuteTask(task);
				else
					return TryExecuteTask(task);
			}

			/// <summary>Attempts to remove a previously scheduled task from the scheduler.</summary>
			/// <param name="task">The task to be removed.</param>
			/// <returns>Whether the task could be found and removed.</returns>
			protected sealed override bool TryDequeue(Task task) {
				lock(_tasks) return _tasks.Remove(task);
			}

			/// <summary>Gets the maximum concurrency level supported by this scheduler.</summary>
			public sealed override int MaximumConcurrencyLevel { get { return _maxDegreeOfParallelism; } }

			/// <summary>Gets an enumerable of the tasks currently scheduled on this scheduler.</summary>
			/// <returns>An enumerable of the tasks currently scheduled.</returns>
			protected sealed override IEnumerable<Task> GetScheduledTasks() {
				TimeSpan timeout = new TimeSpan(100);
				bool lockTaken = false;
				try {
					// The lock is only waited on for 100 ticks (ten microseconds); if busy the
					// debugger gets NotSupportedException, which TaskScheduler permits here.
					lockTaken = Monitor.TryEnter(_tasks, timeout);
					if(lockTaken) return _tasks;
					else throw new NotSupportedException();
				}
				finally {
					if(lockTaken) Monitor.Exit(_tasks);
				}
			}

			public override string ToString() {
				return $"{(_currentThreadIsProcessingItems ? "Processing" : "Halted")}: {_delegatesQueuedOrRunning}/{_maxDegreeOfParallelism}";
			}
		}

		static TaskQueue queue;
		public static TaskFactory Queue { get; private set; }

		public static int DegreeOfParallelism { get; private set; } = 2;

		static QueueExecutor() {
			queue = new TaskQueue(DegreeOfParallelism);
			Queue = new TaskFactory(queue);
		}

		/// <summary>
		/// Replaces the scheduler and factory; tasks already queued stay on the old scheduler with
		/// its old limit. A value of zero makes the TaskQueue constructor throw.
		/// </summary>
		public static void SetDegreeOfParallelism(byte par) {
			DegreeOfParallelism = par;
			queue = new TaskQueue(DegreeOfParallelism);
			Queue = new TaskFactory(queue);
		}

		public static Task StartNew(Action a) {
			return Queue.StartNew(a);
		}

		public static Task<T> StartNew<T>(Func<T> func) {
			return Queue.StartNew(func);
		}
	}
}
