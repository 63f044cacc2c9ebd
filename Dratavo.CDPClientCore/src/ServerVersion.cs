/*
 * Holds a four-part version number of ushorts whose text form shows only the first two parts.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public sealed class ServerVersion
    {
        public readonly UInt16 Major;
        public readonly UInt16 Minor;
        public readonly UInt16 BuildRelease;
        public readonly UInt16 BuildNumber;

        public ServerVersion()
        {
        }

        public ServerVersion(UInt16 _major, UInt16 _minor, UInt16 _buildRelease, UInt16 _buildNumber)
        {
            Major = _major;
            Minor = _minor;
            BuildRelease = _buildRelease;
            BuildNumber = _buildNumber;
        }

        public override String ToString()
        {
            return Major.ToString() + "." + Minor.ToString();
        }
    }
}
