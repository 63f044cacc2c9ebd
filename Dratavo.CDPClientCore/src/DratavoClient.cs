/*
 * Describes a client by name, description, e-mail id and policy name. It parses lists of clients
 * from a reader or from a native buffer, and it orders clients by name without regard to case.
 */
using System;

namespace Dratavo.CDPClientCore
{
	/// <summary>
	/// Holds information about a client.
	/// </summary>
	[Serializable]
	public sealed class DratavoClient : IComparable
	{
		public string Name;
		public string Description;
		public string EmailId;
		public string PolicyName;
		public ulong Id;
		public ulong ParentId;

		/// <summary>
		/// This constructor only exists for serialization to work. Please don't use it.
		/// </summary>
		public DratavoClient()
		{
		}

		public DratavoClient(string _name, string _description, string _emailId, string _policyName)
			: this(_name, _description, _emailId, _policyName, 0, 0)
		{
		}

		/// <summary>
		/// Name is stored as given, while the other strings turn null into empty.
		/// </summary>
		public DratavoClient(string _name, string _description, string _emailId, string _policyName, ulong _id, ulong _parentId)
		{
			this.Name = _name;
			this.Description = _description == null ? "" : _description;
			this.EmailId = _emailId == null ? "" : _emailId;
			this.PolicyName = _policyName == null ? "" : _policyName;
			this.Id = _id;
			this.ParentId = _parentId;
		}

		internal static DratavoClient Read(IDratavoReader _reader)
		{
			// Only the four strings are on the wire; Id and ParentId stay 0 through the shorter
			// constructor.
			return new DratavoClient(_reader.readString(), _reader.readString(), _reader.readString(), _reader.readString());
		}

		internal static DratavoClient[] ReadList(IDratavoReader _reader)
		{
			DratavoClient[] DratavoClientList = new DratavoClient[_reader.readUInt32()];

			for(int i = 0; i != DratavoClientList.Length; i++)
			{
				DratavoClientList[i] = Read(_reader);
			}

			return DratavoClientList;
		}

		internal static DratavoClient[] ReadList(IntPtr ptr)
		{
			if(IntPtr.Zero == ptr)
			{
				return new DratavoClient[0];
			}
			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}

		/// <summary>
		/// A null argument sorts before this client, and a string is compared with Name directly.
		/// Any other type is cast to DratavoClient, which throws InvalidCastException if the object
		/// is not one.
		/// </summary>
		public int CompareTo(object obj)
		{
			if(obj == null)
			{
				return 1;
			}

			if(obj is string)
			{
				return String.Compare(this.Name, (string)obj, true);
			}

			return String.Compare(this.Name, ((DratavoClient) obj).Name, true);
		}
	}
}
