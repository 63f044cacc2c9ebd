/*
 * Declares byte enums for the encryption type, which is only AES256, and for the action to take:
 * custom, generate and set, or remove.
 */
using System.Windows.Forms;

using Dratavo.CDPClientCore;

using dratavo.client;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;
using dratavo.application;


namespace dratavo.app.connection
{
	public enum CryptoType : byte {AES256}
	public enum CryptoAction : byte {Custom, GenerateAndSet, Remove}
}
