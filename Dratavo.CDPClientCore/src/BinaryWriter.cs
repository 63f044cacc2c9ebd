/*
 * Builds a protocol packet in memory. Each write method appends one value to a growing
 * MemoryStream, and the caller reads the finished bytes through StreamData, bounded by Length.
 * Multi-byte integers are little-endian. Strings carry a 16-bit length prefix or a zero
 * terminator, and byte arrays carry a 32-bit count. The signed writers call the unsigned ones, so
 * a signed value and an unsigned value with the same bit pattern produce the same bytes.
 */
using System;
using System.IO;
using System.Text;

namespace Dratavo.CDPClientCore
{
	/// <summary>
	/// This class is used to construct the binary client-server protocol packet
	/// </summary>
	sealed class BinaryWriter : IDratavoWriter
	{
		MemoryStream Stream;
		/// <summary>
		/// Scratch buffer shared by the multi-byte integer writes; each call fills it and copies it
		/// into the stream before returning.
		/// </summary>
		byte[] Data;

		public BinaryWriter()
		{
			Stream = new MemoryStream();
			Data   = new byte[16];
		}

		public int Position
		{
			get { return (int) Stream.Position; }

			// Values up to and including Length are accepted, so the position can be moved to the
			// end to append.
			set
			{
				if(value > Stream.Length)
				{
					throw new ArgumentOutOfRangeException();
				}

				Stream.Position = value;
			}
		}

		public int Length
		{
			get { return (int) Stream.Length; }
		}

		public byte[] StreamData
		{
			// GetBuffer returns the whole backing array, which is usually longer than the written
			// data; only the first Length bytes belong to the packet.
			get { return (byte[]) Stream.GetBuffer(); }
		}

		public void writeBool(bool _value)
		{
			Stream.WriteByte(_value ? (byte) 1 : (byte) 0);
		}

		public void writeInt8(sbyte _value)
		{
			Stream.WriteByte((byte) _value);
		}

		public void writeUInt8(byte _value)
		{
			Stream.WriteByte(_value);
		}

		public void writeInt16(short _value)
		{
			writeUInt16((ushort) _value);
		}

		/// <summary>
		/// Low byte first: 0x1234 is written as 0x34, 0x12.
		/// </summary>
		public void writeUInt16(ushort _value)
		{
			this.Data[0] = (byte) ((_value       ) & 0xFF);
			this.Data[1] = (byte) ((_value >>  8 ) & 0xFF);

			Stream.Write(this.Data, 0, 2);
		}

		public void writeInt32(int _value)
		{
			writeUInt32((uint) _value);
		}

		public void writeUInt32(uint _value)
		{
			this.Data[0] = (byte) ((_value       ) & 0xFF);
			this.Data[1] = (byte) ((_value >>  8 ) & 0xFF);
			this.Data[2] = (byte) ((_value >> 16 ) & 0xFF);
			this.Data[3] = (byte) ((_value >> 24 ) & 0xFF);

			Stream.Write(this.Data, 0, 4);
		}

		public void writeInt64(long _value)
		{
			writeUInt64((ulong) _value);
		}

		public void writeUInt64(ulong _value)
		{
			this.Data[0] = (byte) ((_value      ) & 0xFF);
			this.Data[1] = (byte) ((_value >>  8) & 0xFF);
			this.Data[2] = (byte) ((_value >> 16) & 0xFF);
			this.Data[3] = (byte) ((_value >> 24) & 0xFF);
			this.Data[4] = (byte) ((_value >> 32) & 0xFF);
			this.Data[5] = (byte) ((_value >> 40) & 0xFF);
			this.Data[6] = (byte) ((_value >> 48) & 0xFF);
			this.Data[7] = (byte) ((_value >> 56) & 0xFF);

			Stream.Write(this.Data, 0, 8);
		}

		/// <summary>
		/// Writes a UInt16 byte count, then the UTF-8 bytes; null writes count 0, the same bytes as
		/// an empty string.
		/// </summary>
		public void writeString(string _value)
		{
			if(_value == null)
			{
				writeUInt16(0);

				return;
			}
			
			byte[] Bytes = Encoding.UTF8.GetBytes(_value);

			writeUInt16((ushort) Bytes.Length);
			Stream.Write(Bytes, 0, Bytes.Length);
		}

		/// <summary>
		/// Writes the UTF-8 bytes, then one zero byte; null writes only the terminator.
		/// </summary>
		public void writeSzString(string _value)
		{
			if(_value == null)
			{
				Stream.WriteByte(0);

				return;
			}

			byte[] Bytes = Encoding.UTF8.GetBytes(_value);

			Stream.Write(Bytes, 0, Bytes.Length);
			Stream.WriteByte(0);
		}

		public void writeBytes(byte[] _value)
		{
			if(_value == null)
			{
				_value = new byte[0];
			}

			writeBytes(_value, 0, _value.Length);
		}

		/// <summary>
		/// The 4-byte count prefix comes before the selected range of bytes.
		/// </summary>
		public void writeBytes(byte[] _value, int _offset, int _count)
		{
			if(_value == null)
			{
				_value = new byte[0];
			}
			
			writeInt32(_count);
			Stream.Write(_value, _offset, _count);
		}

		/// <summary>
		/// Writes nine bytes: a 2-byte year, one byte each for month, day, hour, minute and second,
		/// and a 2-byte millisecond. The fields are taken as they stand, with no time zone
		/// conversion.
		/// </summary>
		public void writeTimestamp(DateTime _value)
		{
			writeUInt16((ushort) _value.Year);
			writeUInt8((byte)    _value.Month);
			writeUInt8((byte)    _value.Day);
			writeUInt8((byte)    _value.Hour);
			writeUInt8((byte)    _value.Minute);
			writeUInt8((byte)    _value.Second);
			writeUInt16((ushort) _value.Millisecond);
		}

		/// <summary>
		/// Writes a UInt32 element count, then each element as a length-prefixed string. A null
		/// list writes count 0, and null elements are written as empty strings.
		/// </summary>
		public void writeStringList(string[] _value)
		{
			if(_value == null)
			{
				writeUInt32(0);

				return;
			}

			writeUInt32((uint) _value.Length);

			for(int i = 0; i != _value.Length; i++)
			{
				writeString(_value[i] == null ? "" : _value[i]);
			}
		}
	}
}
