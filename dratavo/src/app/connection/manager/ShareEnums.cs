/*
 * Declares two byte result-code enums for share operations with matching values: success 0,
 * failure 1, already shared or existing 2.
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
	public enum ShareCodes : byte
	{
		SUCCESS = 0, FAIL = 1, ALREADY_SHARED = 2
	}


	public enum ShareCode : byte 
	{
		Success = 0, Fail = 1, Exist = 2
	}


}
