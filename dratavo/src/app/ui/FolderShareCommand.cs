using System;
using dratavo.app.connection.manager;

namespace dratavo.app.ui
{
	//======================================================================
	/// <summary>
	/// Contact-centred share commands (the folder-centred ones are ContactShareCommands, which
	/// also removes a share).
	/// </summary>
	public class FolderShareCommand
	{
		//======================================================================
		public FolderShareCommand()
		{
		}

		//======================================================================
		/// <summary>
		/// The appliance offers no call that shares a folder, so, like ContactShareCommands.addShare,
		/// there is nothing to send.
		/// </summary>
		static public void addShare(Contact aContact)
		{
		}
	}
}
