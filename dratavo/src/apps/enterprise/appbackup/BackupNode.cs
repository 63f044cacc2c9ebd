/*
 * Represents one backup of an object node, holding its backup type, time and sizes. The node
 * reaches its application, owner and instance through the parent object node. Equality and hashing
 * both use the name, and sorting orders backups from newest to oldest.
 */
using System;
using System.Windows.Forms;

using dratavo.arch.lang;

using dratavo.app.connection;
using dratavo.app.ui;

using dratavo.app.connection.manager;

namespace dratavo.apps.enterprise.appbackup
{
	public class BackupNode : AppBackupNodeBase, IDisposable, IComparable
	{
		#region Globals

		protected Dratavo.CDPClientCore.Application.DataBackupType  _dataBackupType;
		protected DateTime          _backupDateTime;

		protected ObjectNode _parent = null;

		#endregion Globals

		#region Constructors

		public BackupNode (ObjectNode parent)
		{
			_parent = parent;
		}

		#endregion Constructors

		#region Accessors

		public AppNode AppNode
		{
			get { return _parent.AppNode; }
		}

		public OwnerNode OwnerNode
		{
			// Both hops go through parent links, so this needs the parent and its instance to be
			// set.
			get { return _parent.InstanceNode.OwnerNode; }
		}

		public InstanceNode InstanceNode
		{
			get { return _parent.InstanceNode; }
		}

		public ObjectNode ObjectNode
		{
			get { return _parent; }
		}

		public Dratavo.CDPClientCore.Application.DataBackupType DataBackupType
		{
			get{ return _dataBackupType; }
			set{ _dataBackupType = value; }
		}

		public DateTime BackupDateTime
		{
			get{ return _backupDateTime; }
			set{ _backupDateTime = value; }
		}

		public string BackupDateTimeDisplay
		{
			// Both parts are formatted using the current culture's short date and time patterns.
			get{ return _backupDateTime.ToShortDateString () + " " + _backupDateTime.ToShortTimeString (); }
		}

		public int ImageIndex
		{
			get{return (int)AppBackupImageIndex.BackupNode; }
		}

		#endregion Accessors

		#region Functionality

		public override bool Equals(object obj)
		{
			BackupNode node = (BackupNode)obj;
			// Compares names only, which matches GetHashCode and keeps hashed lookups consistent.
			return node._name == _name;
		}

		public override string ToString()
		{
			return _name;
		}

		public override int GetHashCode()
		{
			return _name.GetHashCode();
		}

		public override long Size
		{
			get{return _size;}
			set{_size = value;}
		}

		public override long SizeOnDisk
		{
			get{return _sizeOnDisk;}
			set{_sizeOnDisk = value;}
		}

		public void Dispose ()
		{
			// Dispose only drops the parent link, after which the tree accessors can no longer
			// resolve.
			_parent = null;
		}

		#endregion Functionality

		public int CompareTo(object obj)
		{
			BackupNode backupNode = (BackupNode)obj;
			// The order is reversed by comparing the other node's time with this one's. When this
			// backup is earlier, the result is positive, so later backups sort first.
			return backupNode.BackupDateTime.CompareTo(BackupDateTime);
		}
	}
}
