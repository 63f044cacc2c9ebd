/*
 * Byte enums for synchronization state: how a backup stands against its offsite copy, and whether
 * an item is in synch or why not.
 */
using System.Windows.Forms;

using Dratavo.CDPClientCore;

using dratavo.client;
using dratavo.arch;
using dratavo.app.connection;
using dratavo.app.ui;
using dratavo.application;
using dratavo.arch.lang;

namespace dratavo.app.connection.manager
{
	public enum BackupOffsiteSynchStatus : byte {NotMarkedForOffsite, NoRevisionInOffsite, RevisionOutOfSynch, RevisionInSynch}

	public enum SynchStatus : byte 
	{
		TRUE, 
		FALSE_WITH_REVISIONS, 
		FALSE_NEW_BACKUP, 
		FALSE_DELETED_FILE
	}
}
