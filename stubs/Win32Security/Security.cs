// Stand-in for the Microsoft.Win32.Security library (managed wrappers of the Windows token and
// ACL APIs), which can't be had here. Only the members that Dratavo.CDPClientCore's
// ClientUtility.isFolderRestricted calls exist. The answers come from this machine: the token is the process's user and groups,
// and a path's DACL is made from its owner, group and mode bits.
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Unix;
using Mono.Unix.Native;

namespace Microsoft.Win32.Security
{
	public enum TokenAccessType { TOKEN_QUERY = 0x0008 }

	public enum SECURITY_INFORMATION { DACL_SECURITY_INFORMATION = 0x00000004 }

	public enum AceType { ACCESS_ALLOWED = 0, ACCESS_DENIED = 1 }

	[Flags]
	public enum AccessType : uint
	{
		READ_CONTROL = 0x00020000,
		GENERIC_ALL = 0x10000000,
		GENERIC_EXECUTE = 0x20000000,
		GENERIC_WRITE = 0x40000000,
		GENERIC_READ = 0x80000000
	}

	/// <summary>A user ("u:") or group ("g:") id; "everyone" matches every token.</summary>
	public sealed class Sid
	{
		private readonly string mValue;

		public Sid(string value) { mValue = value; }

		public override bool Equals(object obj) { Sid other = obj as Sid; return other != null && other.mValue == mValue; }

		public override int GetHashCode() { return mValue.GetHashCode(); }

		public override string ToString() { return mValue; }
	}

	public sealed class TokenGroup
	{
		public TokenGroup(Sid sid) { Sid = sid; }

		public Sid Sid { get; }
	}

	public sealed class TokenGroups
	{
		private readonly List<TokenGroup> mGroups = new List<TokenGroup>();

		internal void Add(Sid sid) { mGroups.Add(new TokenGroup(sid)); }

		public int Count { get { return mGroups.Count; } }

		public TokenGroup this[int index] { get { return mGroups[index]; } }
	}

	public class AccessToken : IDisposable
	{
		public Sid User { get; protected set; }

		public TokenGroups Groups { get; } = new TokenGroups();

		public void Dispose() { }
	}

	/// <summary>The token of a process of the current user: its user, its groups and "everyone".</summary>
	public class AccessTokenProcess : AccessToken
	{
		public AccessTokenProcess(int processId, TokenAccessType access)
		{
			User = new Sid("u:" + Syscall.geteuid());
			Groups.Add(new Sid("g:" + Syscall.getegid()));
			uint[] groups = new uint[256];
			int count = Syscall.getgroups(groups);
			for(int i = 0; i < count; i++)
			{
				Groups.Add(new Sid("g:" + groups[i]));
			}
			Groups.Add(new Sid("everyone"));
		}
	}

	public sealed class Ace
	{
		public Ace(Sid sid, AceType type, AccessType accessType) { Sid = sid; Type = type; AccessType = accessType; }

		public Sid Sid { get; }

		public AceType Type { get; }

		public AccessType AccessType { get; }
	}

	public sealed class Dacl
	{
		private readonly List<Ace> mAces = new List<Ace>();

		internal void Add(Sid sid, bool read, bool write, bool execute)
		{
			AccessType access = 0;
			if(read) access |= AccessType.GENERIC_READ | AccessType.READ_CONTROL;
			if(write) access |= AccessType.GENERIC_WRITE;
			if(execute) access |= AccessType.GENERIC_EXECUTE;
			if(read && write && execute) access |= AccessType.GENERIC_ALL;
			if(access != 0) mAces.Add(new Ace(sid, AceType.ACCESS_ALLOWED, access));
		}

		public int AceCount { get { return mAces.Count; } }

		public Ace GetAce(int index) { return mAces[index]; }
	}

	public sealed class SecurityDescriptor : IDisposable
	{
		public Dacl Dacl { get; } = new Dacl();

		/// <summary>Reads the path's owner, group and mode; a missing path throws FileNotFoundException.</summary>
		public static SecurityDescriptor GetFileSecurity(string path, SECURITY_INFORMATION what)
		{
			UnixFileSystemInfo info;
			try
			{
				info = UnixFileSystemInfo.GetFileSystemEntry(path);
			}
			catch(DirectoryNotFoundException)
			{
				// a path through a file (ENOTDIR) is missing too
				throw new FileNotFoundException(path);
			}
			if(!info.Exists)
			{
				throw new FileNotFoundException(path);
			}
			FileAccessPermissions p = info.FileAccessPermissions;
			SecurityDescriptor sd = new SecurityDescriptor();
			sd.Dacl.Add(new Sid("u:" + info.OwnerUserId), (p & FileAccessPermissions.UserRead) != 0, (p & FileAccessPermissions.UserWrite) != 0, (p & FileAccessPermissions.UserExecute) != 0);
			sd.Dacl.Add(new Sid("g:" + info.OwnerGroupId), (p & FileAccessPermissions.GroupRead) != 0, (p & FileAccessPermissions.GroupWrite) != 0, (p & FileAccessPermissions.GroupExecute) != 0);
			sd.Dacl.Add(new Sid("everyone"), (p & FileAccessPermissions.OtherRead) != 0, (p & FileAccessPermissions.OtherWrite) != 0, (p & FileAccessPermissions.OtherExecute) != 0);
			return sd;
		}

		public void Dispose() { }
	}
}
