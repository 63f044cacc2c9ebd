using System;

namespace Dratavo.CDPClientCore
{
	/// <summary>
	/// Interface for Dratavo writers
	/// </summary>
	public interface IDratavoWriter
	{
		/// <summary>
		/// writes a boolean
		/// </summary>
		/// <param name="_value">boolean to write</param>
		void writeBool(bool _value);

		/// <summary>
		/// writes a 8 bit integer
		/// </summary>
		/// <param name="_value">8 bit integer to write</param>
		void writeInt8(sbyte _value);

		/// <summary>
		/// writes a 8 bit unsigned integer
		/// </summary>
		/// <param name="_value">8 bit unsigned integer to write</param>
		void writeUInt8(byte _value);

		/// <summary>
		/// writes a 16 bit integer
		/// </summary>
		/// <param name="_value">16 bit integer to write</param>
		void writeInt16(short _value);

		/// <summary>
		/// writes a 16 bit unsigned integer
		/// </summary>
		/// <param name="_value">16 bit unsigned integer to write</param>
		void writeUInt16(ushort _value);

		/// <summary>
		/// writes a 32 bit integer
		/// </summary>
		/// <param name="_value">32 bit integer to write</param>
		void writeInt32(int _value);

		/// <summary>
		/// writes a 32 bit unsigned integer
		/// </summary>
		/// <param name="_value">32 bit unsigned integer to write</param>
		void writeUInt32(uint _value);

		/// <summary>
		/// writes a 64 bit integer
		/// </summary>
		/// <param name="_value">64 bit integer to write</param>
		void writeInt64(long _value);

		/// <summary>
		/// writes a 64 bit unsigned integer
		/// </summary>
		/// <param name="_value">64 bit unsigned integer to write</param>
		void writeUInt64(ulong _value);

		/// <summary>
		/// writes a string as a length-prefixed UTF-8 string
		/// </summary>
		/// <param name="_value">string to write</param>
		void writeString(string _value);

		/// <summary>
		/// writes a null terminated (\0) string as an ansi string
		/// </summary>
		/// <param name="_value">null terminated string to write</param>
		void writeSzString(string _value);

		/// <summary>
		/// writes the array of a bytes
		/// </summary>
		/// <param name="_value">array of bytes to write</param>
		void writeBytes(byte[] _value);

		/// <summary>
		/// writes a an array of a bytes
		/// </summary>
		/// <param name="_value">array of bytes to write</param>
		void writeBytes(byte[] _value, int _offset, int _count);

		/// <summary>
		/// writes a DratavoClient timestamp (2 bytes year,
		/// 1 byte month, 1 byte day, 1 byte hour, 1 byte minute,
		/// 2 bytes =(6 bit second + 10 bit milisecond)
		/// </summary>
		/// <param name="_value">timestamp to write</param>
		void writeTimestamp(DateTime _value);

		/// <summary>
		/// writes a string[]
		/// </summary>
		/// <param name="_value">string[] to write</param>
		void writeStringList(string[] _value);


		/// <summary>
		/// gets or sets the steam position pointer
		/// </summary>
		int Position { get; set; }
		/// <summary>
		/// length of the data stream
		/// </summary>
		int Length { get; }
		/// <summary>
		/// returns a byte array containing the read data stream
		/// </summary>
		byte[] StreamData { get; }
	}
}
