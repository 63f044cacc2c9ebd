/*
 * Bundles the state of the server's background processes, read from one native buffer. Read must
 * consume the parts in stream order: one BLD record, one revision-limiter record, one
 * offsite-synch record, then a count-prefixed list of local-synch entries.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public class CDPServerProcesses
    {
        public readonly CDPServerProcessBLD Bld;
        public readonly CDPServerProcessRevisionLimiter RevisionLimiter;
        public readonly CDPServerProcessOffsiteSynch OffsiteSynch;
        public readonly CDPServerProcessLocalSynch[] LocalSynch;


        /// <summary>
        /// The three single records stay null here. LocalSynch is non-null after either
        /// constructor, because the second one also replaces a null list with an empty array.
        /// </summary>
        public CDPServerProcesses()
        {
            Bld = null;
            RevisionLimiter = null;
            OffsiteSynch = null;
            LocalSynch = new CDPServerProcessLocalSynch[0];
        }

        public CDPServerProcesses(CDPServerProcessBLD _bld, CDPServerProcessRevisionLimiter _revisionLimiter, CDPServerProcessOffsiteSynch _offsiteSynch, CDPServerProcessLocalSynch[] _localSynch)
        {
            Bld = _bld;
            RevisionLimiter = _revisionLimiter;
            OffsiteSynch = _offsiteSynch;
            LocalSynch = _localSynch == null ? new CDPServerProcessLocalSynch[0] : _localSynch;
        }

        internal static CDPServerProcesses Read(IDratavoReader _reader)
        {
            // The parts carry no length prefix of their own, so each must be read to its end
            // before the next begins; reordering these calls would misread the stream.
            return new CDPServerProcesses(CDPServerProcessBLD.Read(_reader),
                CDPServerProcessRevisionLimiter.Read(_reader),
                CDPServerProcessOffsiteSynch.Read(_reader),
                CDPServerProcessLocalSynch.ReadList(_reader));
        }

        internal static CDPServerProcesses[] ReadList(IDratavoReader _reader)
        {
            UInt32 n = _reader.readUInt32();
            CDPServerProcesses[] l = new CDPServerProcesses[n];
            for (UInt32 i = 0; i < n; i++)
            {
                l[i] = Read(_reader);
            }
            return l;
        }

        /// <summary>
        /// Unlike ReadList, a zero pointer returns null here, so callers must check before use. Any
        /// other pointer is freed in finally.
        /// </summary>
        internal static CDPServerProcesses Read(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                return Read(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }

        internal static CDPServerProcesses[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new CDPServerProcesses[0];
            }
            try
            {
                return ReadList(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }
    }
}
