using System;

namespace Dratavo.CDPClientCore
{
	/// <summary>
	/// Interface for Dratavo readers.
	/// </summary>
	public interface IDratavoReader
	{
		/// <summary>
		/// read a boolean
		/// </summary>
		/// <returns>read boolean</returns>
		bool readBool();

		/// <summary>
		/// read a 8 bit integer
		/// </summary>
		/// <returns>read 8 bit integer</returns>
		sbyte readInt8();

		/// <summary>
		/// read a 8 bit unsigned integer
		/// </summary>
		/// <returns>read 8 bit unsigned integer</returns>
		byte readUInt8();

		/// <summary>
		/// read a 16 bit integer
		/// </summary>
		/// <returns>read 16 bit integer</returns>
		short readInt16();

		/// <summary>
		/// read a 16 bit unsigned integer
		/// </summary>
		/// <returns>read 16 bit unsigned integer</returns>
		ushort readUInt16();

		/// <summary>
		/// read a 32 bit integer
		/// </summary>
		/// <returns>read 32 bit integer</returns>
		int readInt32();

		/// <summary>
		/// read a 32 bit unsigned integer
		/// </summary>
		/// <returns>read 32 bit unsigned integer</returns>
		uint readUInt32();

		/// <summary>
		/// read a 64 bit integer
		/// </summary>
		/// <returns>read 64 bit integer</returns>
		long readInt64();

		/// <summary>
		/// read a 64 bit unsigned integer
		/// </summary>
		/// <returns>read 64 bit unsigned integer</returns>
		ulong readUInt64();

		/// <summary>
		/// read a 32 bit floating point number
		/// </summary>
		/// <returns>read 32 bit floating point number</returns>
		float readFloat();

		/// <summary>
		/// read a 64 bit floating point number
		/// </summary>
		/// <returns>read 64 bit floating point number</returns>
		double readDouble();

		/// <summary>
		/// read a string (length-prefix)
		/// </summary>
		/// <returns>read string</returns>
		string readString();

		/// <summary>
		/// read a string (should be 0 terminated)
		/// </summary>
		/// <returns>read string</returns>
		string readSzString();

		/// <summary>
		/// reads a string of the given length
		/// </summary>
		/// <param name="_length">length of the string to read</param>
		/// <returns>read string</returns>
		string readString(int _length);

		/// <summary>
		/// read a wide string (length-prefix)
		/// </summary>
		/// <returns>read wide string</returns>
		string readWString();

		/// <summary>
		/// read a wide string (should be 0 terminated)
		/// </summary>
		/// <returns>read string</returns>
		string readSzWString();

		/// <summary>
		/// reads a wide string of the given length
		/// </summary>
		/// <param name="_length">length of the string to read</param>
		/// <returns>read string</returns>
		string readWString(int _length);

		/// <summary>
		/// read a byte[]
		/// </summary>
		/// <param name="length">length to read</param>
		/// <returns>read byte[]</returns>
		byte[] readBytes(int length);

		/// <summary>
		/// read a byte[] (with length-prefix)
		/// </summary>
		/// <returns>read byte[]</returns>
		byte[] readBytes();

		/// <summary>
		/// read a DratavoClient time-date-stamp
		/// </summary>
		/// <returns>DratavoClient time-date-stamp</returns>
		DateTime readTimestamp();

		/// <summary>
		/// reads a string[] from the stream
		/// </summary>
		/// <returns>string[]</returns>
		string[] readStringList();

		/// <summary>
		/// readUInt16List from data stream
		/// </summary>
		/// <returns>readUInt16List</returns>
		ushort[] readUInt16List();

		/// <summary>
		/// reads a IDratavoReader from the stream
		/// </summary>
		/// <returns>read IDratavoReader</returns>
		IDratavoReader readReader();

		/// <summary>
		/// gets or sets the steam position pointer
		/// </summary>
		int Position { get; set; }
		/// <summary>
		/// length of the data stream
		/// </summary>
		int Length { get; }
	}
}
