using System;

namespace Dratavo.CDPClientCore
{
    #region DratavoException
    /// <summary>
    /// An error of the CDPClientCore library. Read turns the native error block
    /// { Message, Class, ErrorCode, FunctionTrace } into an exception and frees the block.
    /// </summary>
    [Serializable]
    public class DratavoException : Exception
    {
        /// <summary>
        /// The class path of the native exception, such as "std::logic_error.dratavo_error".
        /// </summary>
        public readonly string Class;
        /// <summary>
        /// The error code of the native library.
        /// </summary>
        public readonly DratavoErrorCode ErrorCode;
        public readonly string FunctionTrace;

        public DratavoException() : this("", null, "", DratavoErrorCode.ERR_EXC_DRATAVO, "")
        {
        }

        public DratavoException(string _message) : this(_message, null, "", DratavoErrorCode.ERR_EXC_DRATAVO, "")
        {
        }

        public DratavoException(string _message, Exception _inner, string _class, DratavoErrorCode _errorCode, string _functionTrace)
            : base(_message, _inner)
        {
            Class = _class;
            ErrorCode = _errorCode;
            FunctionTrace = _functionTrace;
        }

        internal static DratavoException Read(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new DratavoException();
            }
            try
            {
                IDratavoReader reader = DratavoStreamUtility.GetReader(ptr);
                string message = reader.readString();
                string exceptionClass = reader.readString();
                DratavoErrorCode code = (DratavoErrorCode)reader.readUInt32();
                return new DratavoException(message, null, exceptionClass, code, reader.readString());
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }
    }
    #endregion
}
