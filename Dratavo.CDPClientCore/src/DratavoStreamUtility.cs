/*
 * Turns blocks of native memory handed back by the library into managed values. Each static helper
 * in DratavoStreamUtility checks for a null pointer and wraps the memory in a MemoryBinaryReader.
 * It then decodes the value and frees the block with LibraryWrap.FreeMemory inside a finally. The
 * one exception is ReadStackSzString, which never frees. MemoryBinaryReader keeps a forward-only
 * cursor (Offset) over Handle, bounded by Size, and decodes little-endian integers, floats,
 * several string layouts, byte arrays, timestamps and lists. Every read advances the shared
 * cursor, so calls must follow the exact order in which the native side laid the fields out.
 */
using System;


namespace Dratavo.CDPClientCore
{
    /// <summary>
    /// Remarks:
    /// Dratavo IO routines are wrapped on the unmanaged side.
    /// The focus is only to provide a way for unmanaged strings to marshal into
    /// managed code. Most string normally marshal i.e. "LPWSTR or BSTR".  To save
    /// allocations and manipulation we do it manually.
    ///
    /// Strings that are passed through streams are UTF-8 strings with NULLS encoded at the end
    /// see: LsssoEncoding.cpp
    /// </summary>
    internal sealed class DratavoStreamUtility
    {
        /// <summary>
        /// Reads a zero-terminated UTF-8 string from a buffer that has no size prefix, then frees
        /// that buffer. A null pointer gives null, and nothing is freed.
        /// </summary>
        public static string ReadSzString(IntPtr _ptr)
        {
            if (_ptr == IntPtr.Zero)
                return null;

            try
            {
                // A size of Int32.MaxValue gives the reader no practical bound, so the string ends
                // only at the first zero byte.
                return new MemoryBinaryReader(_ptr, Int32.MaxValue).readSzString();
			}
            finally
            {
                // This runs in finally, so the native block is released even if decoding throws.
                // The pointer must not be used after this call.
                LibraryWrap.FreeMemory(_ptr);
            }
        }

        /// <summary>
        /// Decodes the same way as ReadSzString but never frees the memory, so ownership of the
        /// buffer stays with the caller.
        /// </summary>
        public static string ReadStackSzString(IntPtr _ptr)
        {
            if (_ptr == IntPtr.Zero)
                return null;

            return new MemoryBinaryReader(_ptr, Int32.MaxValue).readSzString();
        }

        /// <summary>
        /// Expects a size-prefixed block (see GetReader) holding a uint32 count followed by that
        /// many 16-bit-length-prefixed UTF-8 strings. The block is freed afterwards, and a null
        /// pointer yields an empty array rather than null.
        /// </summary>
        public static string[] ReadStringList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return new string[0];

            try
            {
                return DratavoStreamUtility.GetReader(ptr).readStringList();
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }

        /// <summary>
        /// Uses the same block layout as ReadStringList, but each element is a two-byte
        /// little-endian ushort; a null pointer yields an empty array.
        /// </summary>
        public static UInt16[] ReadUInt16List(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return new UInt16[0];

            try
            {
                return DratavoStreamUtility.GetReader(ptr).readUInt16List();
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }

        /// <summary>
        /// Reads a 4-byte length and then that many bytes from a size-prefixed block, then frees
        /// the block. A null pointer gives null here, unlike the list readers, which return empty
        /// arrays.
        /// </summary>
        public static byte[] ReadBytes(IntPtr _ptr)
        {
            if (_ptr == IntPtr.Zero)
                return null;

            try
            {
                return GetReader(_ptr).readBytes();
            }
            finally
            {
                LibraryWrap.FreeMemory(_ptr);
            }
        }

        /// <summary>
        /// The first four bytes of the block give its total size, and that size, which includes the
        /// prefix itself, becomes the reader's bound. Example: a prefix of 20 lets the reader see
        /// bytes 0 to 19, leaving 16 payload bytes once the prefix is skipped.
        /// </summary>
        public static IDratavoReader GetReader(IntPtr ptr)
        {
            var reader = new MemoryBinaryReader(ptr, MemoryBinaryReader.readInt32(ptr));
            // Consumes the size prefix so the returned reader starts at the payload.
            reader.readInt32();
            return reader;
        }

        /// <summary>
        /// This overload is for buffers without a size prefix, where the caller supplies the
        /// length. The ulong is cast to int, so the length has to stay within int range.
        /// </summary>
        public static IDratavoReader GetReader(IntPtr ptr, ulong _size)
        {
            return new MemoryBinaryReader(ptr, (int)_size);
        }

        public static IDratavoWriter GetWriter()
        {
            return new BinaryWriter();
        }
    }

    /// <summary>
    /// Holds a pointer, a cursor and a bound. Reads never go past Size without throwing
    /// InvalidOperationException, and nothing in this class frees Handle.
    /// </summary>
    internal sealed class MemoryBinaryReader : IDratavoReader
    {
        IntPtr Handle;
        int Offset;
        int Size;

        public MemoryBinaryReader(IntPtr _ptr, int _size)
        {
            Handle = _ptr;
            Offset = 0;
            // A null pointer gets size 0, so the bounds-checked reads throw instead of
            // dereferencing it.
            Size = _ptr == IntPtr.Zero ? 0 : _size;
        }

        public int Position
        {
            get { return Offset;  }
            set {
                // A value equal to Size is accepted, which lets the cursor sit exactly at the end.
                if (value > Size)
                    throw new ArgumentOutOfRangeException();
                Offset = value;
            }
        }
        public int Length { get { return Size;  } }

        /// <summary>
        /// Reads a 4-byte length and returns a child reader over the next that-many bytes of the
        /// same memory. It then moves this cursor past them, so parent and child continue
        /// independently.
        /// </summary>
        public IDratavoReader readReader()
        {
            int size = readInt32();
            if (Offset + size > Size)
                throw new InvalidOperationException();
            IntPtr h = new IntPtr(Handle.ToInt64() + Offset);
            IDratavoReader ret = new MemoryBinaryReader(h, size);
            Offset += size;
            return ret;
        }

        public unsafe bool readBool()
        {
            if (Offset >= Size)
                throw new InvalidOperationException();
            var p = (byte*)Handle.ToPointer();
            return p[Offset++] != 0;
        }

        public unsafe sbyte readInt8()
        {
            if (Offset >= Size)
                throw new InvalidOperationException();
            var p = (byte*)Handle.ToPointer();
            return (sbyte)p[Offset++];
        }

        public unsafe byte readUInt8()
        {
            if (Offset >= Size)
                throw new InvalidOperationException();
            var p = (byte*)Handle.ToPointer();
            return p[Offset++];
        }

        public unsafe short readInt16()
        {
            if (Offset + 2 > Size)
                throw new InvalidOperationException();
            var p = (byte*)Handle.ToPointer();
            // Bytes are little-endian: C# evaluates the operands left to right, so the first byte
            // read is the low one. For example, bytes 0x34 0x12 give 0x1234.
            return (short)(p[Offset++] | (p[Offset++] << 8));
        }

        public unsafe ushort readUInt16()
        {
            if (Offset + 2 > Size)
                throw new InvalidOperationException();
            var p = (byte*)Handle.ToPointer();
            return (ushort)(p[Offset++] | (p[Offset++] << 8));
        }

        /// <summary>
        /// Reads a little-endian int at the very start of a raw pointer with no bounds check; it is
        /// used to fetch a block's size prefix and returns 0 for a null pointer.
        /// </summary>
        unsafe internal static int readInt32(System.IntPtr _ptr)
        {
            byte* p = (byte*)_ptr.ToPointer();
            if (p != null)
                return p[0] | (p[1] << 8) | (p[2] << 16) | (p[3] << 24);
            else
                return 0;
        }

        public unsafe int readInt32()
        {
            if (Offset + 4 > Size)
                throw new InvalidOperationException();
            var p = (byte*)Handle.ToPointer();
            return p[Offset++] | (p[Offset++] << 8) | (p[Offset++] << 16) | (p[Offset++] << 24);
        }

        public unsafe uint readUInt32()
        {
            if (Offset + 4 > Size)
                throw new InvalidOperationException();
            var p = (byte*)Handle.ToPointer();
            return (uint)(p[Offset++] | (p[Offset++] << 8) | (p[Offset++] << 16) | (p[Offset++] << 24));
        }

        public unsafe long readInt64()
        {
            if (Offset + 8 > Size)
                throw new InvalidOperationException();
            var p = (byte*)Handle.ToPointer();
            // The low half goes into a uint so it is zero-extended when OR-ed with the shifted
            // high half. For example, bytes FF FF FF FF 00 00 00 00 give 4294967295, not -1.
            var l0 = (uint)(p[Offset++] | (p[Offset++] << 8) | (p[Offset++] << 16) | (p[Offset++] << 24));
            var l1 = (int)(p[Offset++] | (p[Offset++] << 8) | (p[Offset++] << 16) | (p[Offset++] << 24));
            return ((long)l1 << 32) | l0;
        }

        public unsafe ulong readUInt64()
        {
            if (Offset + 8 > Size)
                throw new InvalidOperationException();
            var p = (byte*)Handle.ToPointer();
            var l0 = (uint)(p[Offset++] | (p[Offset++] << 8) | (p[Offset++] << 16) | (p[Offset++] << 24));
            var l1 = (uint)(p[Offset++] | (p[Offset++] << 8) | (p[Offset++] << 16) | (p[Offset++] << 24));
            return ((ulong)l1 << 32) | l0;
        }

        public unsafe float readFloat()
        {
            // Reinterprets the 32 bits as an IEEE single-precision value instead of converting the
            // integer numerically.
            var i = (int)readUInt32();
            return *(float*)&i;
        }

        public unsafe double readDouble()
        {
            // Reinterprets the 64 bits as an IEEE double, in the same way readFloat does for 32
            // bits.
            var l = readInt64();
            return *(double*)&l;
        }

        /// <summary>
        /// Layout is a ushort byte count followed by that many UTF-8 bytes with no terminator, so
        /// one string holds at most 65535 bytes.
        /// </summary>
        public unsafe string readString()
        {
            int l = readUInt16();
            if (Offset + l > Size)
                throw new InvalidOperationException();
            string s = new string((sbyte*)Handle.ToPointer(), Offset, l, System.Text.Encoding.UTF8);
            Offset += l;
            return s;
        }

        /// <summary>
        /// Scans forward to the first zero byte and decodes the bytes before it. The terminator is
        /// not consumed, so Offset ends on it.
        /// </summary>
        public unsafe string readSzString()
        {
            var p = (byte*)Handle.ToPointer() + Offset;
            byte* e = p;
            while (*e != 0)
                e++;
            var l = (int)(new System.IntPtr(e).ToInt64() - new IntPtr(p).ToInt64());
            if (Offset + l > Size)
                throw new InvalidOperationException();
            string s = new string((sbyte*)Handle.ToPointer(), Offset, l, System.Text.Encoding.UTF8);
            Offset += l;
            return s;
        }

        /// <summary>
        /// Reads a fixed-width field of _length bytes, where the text stops at the first zero
        /// inside the field but the cursor moves the full width. Example: a 96-byte field holding
        /// "abc" plus padding yields "abc" and advances Offset by 96.
        /// </summary>
        public unsafe string readString(int _length)
        {
            if (Offset + _length > Size)
                throw new InvalidOperationException();
            var location = (byte*)Handle.ToPointer() + Offset;
            var p = location;
            var end = p + _length;
            while ((*p != 0) && (p < end))
                p++;
            string s = new string((sbyte*)location, 0, (int)(p - location), System.Text.Encoding.UTF8);
            Offset += _length;
            return s;
        }

        /// <summary>
        /// The ushort prefix counts UTF-16 code units, and the byte size is twice that; "hi" has
        /// prefix 2 followed by 4 bytes.
        /// </summary>
        public unsafe string readWString()
        {
            int l = readUInt16();
            if (Offset + (l * 2) > Size)
                throw new InvalidOperationException();
            string s = new string((char*)((byte*)Handle.ToPointer() + Offset), 0, l);
            Offset += l * 2;
            return s;
        }

        /// <summary>
        /// Scans for a zero 16-bit unit; the byte distance is halved to get the character count,
        /// and the terminator is left unread.
        /// </summary>
        public unsafe string readSzWString()
        {
            var p = (short*)((byte*)Handle.ToPointer() + Offset);
            short* e = p;
            while (*e != 0)
                e++;
            var l = (int)(new System.IntPtr(e).ToInt64() - new IntPtr(p).ToInt64()) / 2;
            if (Offset + (l * 2) > Size)
                throw new InvalidOperationException();
            string s = new string((char*)p, 0, l);
            Offset += l * 2;
            return s;
        }

        /// <summary>
        /// Works like readString(int), but the width is counted in UTF-16 units, so Offset advances
        /// by _length * 2 bytes.
        /// </summary>
        public unsafe string readWString(int _length)
        {
            if (Offset + (_length * 2) > Size)
                throw new InvalidOperationException();
            var location = (short*)((byte*)Handle.ToPointer() + Offset);
            var p = location;
            var end = p + _length;
            while ((*p != 0) && (p < end))
                p++;
            string s = new string((char*)location, 0, (int)(p - location));
            Offset += _length * 2;
            return s;
        }

        public unsafe byte[] readBytes(int _length)
        {
            if (Offset + _length > Size)
                throw new InvalidOperationException();
            var b = new byte[_length];
            var p = (byte*)Handle.ToPointer();
            for (int i = 0; i < _length; i++)
                b[i] = p[Offset++];
            return b;
        }

        /// <summary>
        /// Layout is a 4-byte length followed by that many raw bytes.
        /// </summary>
        public byte[] readBytes()
        {
            return readBytes(readInt32());
        }

        /// <summary>
        /// Uses nine bytes: a ushort year, then month, day, hour, minute and second as single
        /// bytes, then a ushort for milliseconds. DateTime's constructor throws
        /// ArgumentOutOfRangeException for impossible values such as month 0.
        /// </summary>
        public System.DateTime readTimestamp()
        {
            int year = readUInt16();
            int month = readUInt8();
            int day = readUInt8();
            int hour = readUInt8();
            int minute = readUInt8();
            int second = readUInt8();
            int milliseconds = readUInt16();
            return new System.DateTime(year, month, day, hour, minute, second, milliseconds);
        }

        /// <summary>
        /// Reads a uint32 count and then that many readString values; a count of 0 gives an empty
        /// array.
        /// </summary>
        public string[] readStringList()
        {
            uint size = readUInt32();
            var l = new string[size];
            for (uint i = 0; i < size; i++)
                l[i] = readString();
            return l;
        }

        public ushort[] readUInt16List()
        {
            uint size = readUInt32();
            var l = new ushort[size];
            for (uint i = 0; i < size; i++)
                l[i] = readUInt16();
            return l;
        }
    }
}
