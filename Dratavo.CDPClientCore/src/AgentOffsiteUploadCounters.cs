/*
 * Holds per-name upload counters (file count and size, application backup count and size) as
 * unsigned 64-bit values, and rebuilds arrays of them from the library's serialized stream.
 * Reading always takes a uint32 count followed by that many records.
 */
using System;
namespace Dratavo.CDPClientCore
{
	[Serializable]
	public class AgentOffsiteUploadCounters
	{
		public AgentOffsiteUploadCounters()
		{
			this.Name = "";
			this.FileCount = 0;
			this.FileSize = 0;
			this.ApplicationBackupCount = 0;
			this.ApplicationBackupSize = 0;
		}
		public AgentOffsiteUploadCounters(string _name, ulong _fileCount, ulong _fileSize, ulong _applicationBackupCount, ulong _applicationBackupSize)
		{
			this.Name = _name;
			this.FileCount = _fileCount;
			this.FileSize = _fileSize;
			this.ApplicationBackupCount = _applicationBackupCount;
			this.ApplicationBackupSize = _applicationBackupSize;
		}
		public string Name;
		public ulong FileCount;
		public ulong FileSize;
		public ulong ApplicationBackupCount;
		public ulong ApplicationBackupSize;
	#region Reader/Writer
		/// <summary>
		/// Reads the name string and then four uint64 values, so the stream must hold them in the
		/// same order as the constructor parameters.
		/// </summary>
		internal static AgentOffsiteUploadCounters Read(IDratavoReader _reader)
		{
			return new AgentOffsiteUploadCounters(
				_reader.readString(),
				_reader.readUInt64(),
				_reader.readUInt64(),
				_reader.readUInt64(),
				_reader.readUInt64()
				);
		}
		internal static AgentOffsiteUploadCounters[] ReadList(IDratavoReader _reader)
		{
			AgentOffsiteUploadCounters[] inst = new AgentOffsiteUploadCounters[_reader.readUInt32()];
			for (int i = 0; i < inst.Length; i++)
				inst[i] = AgentOffsiteUploadCounters.Read(_reader);
			return inst;
		}
		/// <summary>
		/// Takes ownership of native memory: a zero pointer yields an empty array, and any other
		/// pointer is freed in the finally block even when reading throws, so the caller must
		/// neither free nor reuse it.
		/// </summary>
		internal static AgentOffsiteUploadCounters[] ReadList(IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
				return new AgentOffsiteUploadCounters[0];
			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}
	#endregion
	}
}
