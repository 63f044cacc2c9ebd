/*
 * Read-only progress entry naming an owner and a file with a percentage. Lists of these arrive
 * count-prefixed from native code and form the last part of a CDPServerProcesses record.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public class CDPServerProcessLocalSynch
    {
        public readonly string OwnerName;
        public readonly string FilePath;
        public readonly int PreogressPercentage;

        public CDPServerProcessLocalSynch()
        {
            OwnerName = "";
            FilePath = "";
            PreogressPercentage = 0;
        }

        public CDPServerProcessLocalSynch(string _ownerName, string _filePath, int _preogressPercentage)
        {
            OwnerName = _ownerName;
            FilePath = _filePath;
            PreogressPercentage = _preogressPercentage;
        }

        internal static CDPServerProcessLocalSynch Read(IDratavoReader _reader)
        {
            // Wire order is owner, file path, then a 16-bit percentage widened to int.
            return new CDPServerProcessLocalSynch(_reader.readString(), _reader.readString(), _reader.readUInt16());
        }

        internal static CDPServerProcessLocalSynch[] ReadList(IDratavoReader _reader)
        {
            // A 32-bit count precedes the entries; a count of zero gives an empty array.
            UInt32 n = _reader.readUInt32();
            CDPServerProcessLocalSynch[] l = new CDPServerProcessLocalSynch[n];
            for (UInt32 i = 0; i < n; i++)
            {
                l[i] = Read(_reader);
            }
            return l;
        }

        /// <summary>
        /// A zero pointer returns an empty array; any other buffer is freed in finally.
        /// </summary>
        internal static CDPServerProcessLocalSynch[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new CDPServerProcessLocalSynch[0];
            }
            try
            {
                return CDPServerProcessLocalSynch.ReadList(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }
    }
}
