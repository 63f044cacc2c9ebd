/*
 * Holds the credentials used to reach an application instance and moves them through the library's
 * binary reader and writer in a fixed order: the type as a 32-bit value, then user name, password
 * and key bytes.
 */
namespace Dratavo.CDPClientCore.Application {

using System;

[Serializable]
public sealed class AuthenticationInfo {

	public AuthenticationType      Type;
	public String                  UserName;
	public String                  Password;
	public byte[]                  KeyStream;

	public AuthenticationInfo() {

	}

	public AuthenticationInfo(AuthenticationType _type,
		String _userName, String _password, byte[] _keyStream) {

		Type = _type;
		UserName = _userName;
		Password = _password;
		KeyStream = _keyStream;
	}

	/// <summary>
	/// Reads fields in the same order Write emits them, so a change to one must be matched in the
	/// other.
	/// </summary>
	internal static AuthenticationInfo Read(IDratavoReader _reader) {

		return new AuthenticationInfo(
			(AuthenticationType) _reader.readUInt32(),
			_reader.readString(),
			_reader.readString(),
			_reader.readBytes()
		);
	}

	internal void Write(IDratavoWriter _writer) {
		_writer.writeUInt32((UInt32) Type);
		_writer.writeString(UserName);
		_writer.writeString(Password);
		_writer.writeBytes(KeyStream);
	}
}

} // namespace
