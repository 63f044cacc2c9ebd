/*
 * Static helpers for Windows-style path strings: checking syntax, taking parents, last segments,
 * drive or UNC server prefixes and extensions, classifying drives through
 * BackupFolderInfo.GetDriveType, and formatting byte counts as localized kilobyte strings. Most
 * helpers search for SLASH, so their results follow the platform's directory separator, and they
 * throw on a null argument unless a null check is written.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Text.RegularExpressions;

using Dratavo.CDPClientCore;

using dratavo.arch.lang;

namespace dratavo.arch
{
	public class DirUtils
	{
		public static readonly string SLASH = "" + System.IO.Path.DirectorySeparatorChar;
		/// <summary>
		/// The two-backslash prefix that starts a UNC path.
		/// </summary>
		public static readonly string NETWORK_DIVIDER = @"\\";
		/// <summary>
		/// Accepts drive paths such as "C:\Data\file.txt" or "c:\" and slash-rooted paths such as
		/// "/a/b/"; segments may not contain \ / : ? * " &lt; &gt; |, so "C:" alone and
		/// "\\server\share" do not match.
		/// </summary>
		public static Regex mLegalPathSyntax = new Regex(@"((^[A-Z]:\\([^\\/:?*""<>|]+\\)*([^\\/:?*""<>|]+)?$)|(^/([^\\/:?*""<>|]+/)*([^\\/:?*""<>|]+)?$))",
										 RegexOptions.IgnoreCase);

		public DirUtils()
		{
		}

		public static bool isLegalPath(string aPath)
		{
			return (aPath != null) && (aPath.Length > 0) && mLegalPathSyntax.IsMatch(aPath);
		}

		public static bool IsFixedPath( string _path )
        {
            // Without a volume separator (':' on Windows) the path has no drive, so false is
            // returned without querying the drive type.
            if( _path == null || _path.IndexOf( System.IO.Path.VolumeSeparatorChar ) < 0 )
            {
                return false;
            }

			DriveType lType = BackupFolderInfo.GetDriveType( _path );

			return lType == DriveType.FIXED;
		}

		public static bool IsReadonlyDrive( string _path )
        {
            if( _path == null || _path.IndexOf( System.IO.Path.VolumeSeparatorChar ) < 0 )
            {
                return false;
            }

            DriveType lType = BackupFolderInfo.GetDriveType( _path );

            // Both CD-ROM drives and paths whose root does not exist are treated as read-only.
            return (lType == DriveType.CDROM ) || (lType == DriveType.NO_ROOT_DIR ) ;
		}


		public static String getParentDirectory(String aDirectory)
		{
			// For example, "C:\a\b" gives "C:\a", "C:\a" gives "C:", and a string with no
			// separator gives "".
			if (aDirectory.LastIndexOf(SLASH) != -1)
			{
				return aDirectory.Substring(0, aDirectory.LastIndexOf(SLASH));
			}
			else
				return "";
		}

		public static bool isRootDrive(String aPath)
		{
			String lDir = DratavoConnection.GetDirectoryName( aPath );
            // A null or empty directory part means the path is a drive root.
            return lDir == null || lDir.Length == 0;
		}


		public static String getLastDir(String aDirectory)
		{
			// For example, "C:\a\b" gives "b"; a trailing separator such as "C:\a\" gives "".
			if (aDirectory.LastIndexOf(SLASH) != -1)
			{
				return aDirectory.Substring(aDirectory.LastIndexOf(SLASH)+1);
			}
			else
				return "";
		}

		public static String getDrivePath(String aDirectory)
		{
			// UNC paths give "\\server"; other paths give their first two characters, such as
			// "C:", which throws for strings shorter than two.
			if (isNetworkPath(aDirectory))
				return getNetworkPath(aDirectory);
			else
				return aDirectory.Substring(0, 2);

		}

		public static bool isNetworkPath(String aDirectory)
		{
			return aDirectory.StartsWith(NETWORK_DIVIDER);
		}

		public static String getNetworkPath(String aDirectory)
		{
			if (isNetworkPath(aDirectory))
			{
				// Strips the leading "\\" so the next separator found ends the server name; for
				// example, "\\srv\share\x" gives "\\srv".
				aDirectory = aDirectory.Substring(2);
				int i = aDirectory.IndexOf(SLASH);
				if (i != -1)
					return NETWORK_DIVIDER + aDirectory.Substring(0, i);
				else
					return NETWORK_DIVIDER + aDirectory;
			}
			else
				return "";
		}

		public static String getFilenameWithoutExt(String aFilePath)
		{
			// The last dot anywhere in the string is used, so for "C:\a.b\file" the result is
			// "C:\a".
			int i = aFilePath.LastIndexOf(".");
			if (i != -1)
				return aFilePath.Substring(0, i);
			else
				return aFilePath;
		}


		public static String getExt(String aFilePath)
		{
			int i = aFilePath.LastIndexOf(".");
			String lExt = "n/a";
		 	if (i != -1)
				lExt = aFilePath.Substring(i+1, aFilePath.Length-i-1).ToUpper();

		 	return lExt;
		}



		public static String getFileSizeInKBString(ulong aFileSize)
		{
			// Rounds up to whole kilobytes: 0 gives 0, 1 gives 1, 1024 gives 1 and 1025 gives 2.
			ulong lNumKB = (aFileSize+1024-1)/1024;
			CDPLang lLang = CDPLang.GetCDPLang() ;
			// "n0" adds the language's group separators and drops decimals.
			return lNumKB.ToString("n0", lLang.NumberFormatInfo) + " " + lLang.KB;
		}

        public static String getFileSizeInKBString(long aFileSize)
        {
            // The same rounding for signed sizes; integer division truncates toward zero, so -1
            // gives 0.
            long lNumKB = (aFileSize + 1024 - 1) / 1024;
            CDPLang lLang = CDPLang.GetCDPLang() ;

            return lNumKB.ToString("n0", lLang.NumberFormatInfo) + " " + lLang.KB;
        }

		public static void driveLetterToUpper(ref String folder)
		{
			// Only paths longer than three characters with ":\" at positions 1 and 2 change;
			// "c:\x" becomes "C:\x", while "c:\" is left as is.
			if (folder.Length > 3) 
			{
				if (folder.Substring(1,2) == @":\")
					folder = folder.Substring(0,1).ToUpper() + folder.Substring(1);
			}
		}
	}
}
