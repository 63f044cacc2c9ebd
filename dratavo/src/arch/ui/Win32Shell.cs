using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace dratavo.arch.ui {

	#region Win32Shell class
	
	/// <summary>
	/// Exposes methods and properties available in the Win32 Shell
	/// </summary>
	internal sealed class Win32Shell
	{
		// File and attribute flags
		private const uint FILE_ATTRIBUTE_DIRECTORY	= 0x00000010;
		
		// SHGetFileInfo flags
		private const uint SHGFI_ICON = 0x000000100;								// get icon
		private const uint SHGFI_DISPLAYNAME = 0x000000200;							// get display name
		private const uint SHGFI_TYPENAME = 0x000000400;							// get type name
		private const uint SHGFI_ATTRIBUTES	= 0x000000800;							// get attributes
		private const uint SHGFI_ICONLOCATION = 0x000001000;						// get icon location
		private const uint SHGFI_EXETYPE = 0x000002000;								// return exe type
		private const uint SHGFI_SYSICONINDEX =	0x000004000;						// get system icon index
		private const uint SHGFI_LINKOVERLAY = 0x000008000;							// put a link overlay on icon
		private const uint SHGFI_SELECTED = 0x000010000;							// show icon in selected state
		private const uint SHGFI_ATTR_SPECIFIED = 0x000020000;						// get only specified attributes
		private const uint SHGFI_LARGEICON = 0x000000000;							// get large icon
		private const uint SHGFI_SMALLICON = 0x000000001;							// get small icon
		private const uint SHGFI_OPENICON = 0x000000002;							// get open icon
		private const uint SHGFI_SHELLICONSIZE = 0x000000004;						// get shell size icon
		private const uint SHGFI_PIDL = 0x000000008;								// pszPath is a pidl
		private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;					// use passed dwFileAttribute
		private const uint SHGFI_ADDOVERLAYS = 0x000000020;							// apply the appropriate overlays
		private const uint SHGFI_OVERLAYINDEX = 0x000000040;						// Get the index of the overlay
		
		[DllImport("shell32.dll")]
		private static extern uint SHGetFileInfo(string pszPath, uint dwFileAttributes,	ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);
		
		/// <summary>
		/// A false _isFile asks for the folder type name through FILE_ATTRIBUTE_DIRECTORY.
		/// </summary>
		public static string GetFileType(string _path, bool _isFile) {
			SHFILEINFO shfi = new SHFILEINFO();

			// Got any valid shell information?
			if(SHGetFileInfo(_path, _isFile == true ? 0 : FILE_ATTRIBUTE_DIRECTORY, ref shfi,
			(uint)Marshal.SizeOf(shfi), SHGFI_TYPENAME | SHGFI_USEFILEATTRIBUTES) > 0) {
				// The type name comes from the extension or directory attribute alone, since
				// SHGFI_USEFILEATTRIBUTES is set.
				return shfi.szTypeName;
			}

			// A zero result means the shell gave no information, and callers get null.
			return null;
		}
		
		/// <summary>
		/// Retrieves the icon of a particular file.
		/// </summary>
		/// <param name="_filePath">Fully qualified file or path name</param>
		/// <param name="_isFile">Flag indicating to retrieve a file icon or a folder icon</param>
		/// <param name="_iconSize">Size of the icon to retrieve</param>
		public static System.Drawing.Icon GetIcon(string _filePath, bool _isFile, IconSize _iconSize) {
			
			// The path is trimmed in place, so a path of only spaces returns null just like an
			// empty one.
			if(_filePath == null || (_filePath = _filePath.Trim()).Length == 0) {
				return null;
			}

			SHFILEINFO shfi = new SHFILEINFO();

			// SHGFI_LARGEICON is zero, so the Large case adds no bit and the shell's default large
			// size applies.
			uint uiSHGFIIconOption = _iconSize == IconSize.ShellSize ? SHGFI_SHELLICONSIZE :
				_iconSize == IconSize.Large ? SHGFI_LARGEICON : SHGFI_SMALLICON;

			// SHGFI_USEFILEATTRIBUTES makes the shell decide from the name and the directory
			// attribute without touching the disk, so paths that do not exist still get an icon.
			if(SHGetFileInfo(_filePath, _isFile ? 0 : FILE_ATTRIBUTE_DIRECTORY, ref shfi,
					(uint)Marshal.SizeOf(shfi), SHGFI_USEFILEATTRIBUTES | SHGFI_ICON | uiSHGFIIconOption) == 0) {
				return null;
			}

			// The returned Icon wraps the handle placed in shfi.hIcon by the shell call.
			return Icon.FromHandle(shfi.hIcon);
		}
	}

	#endregion // Win32Shell class

	#region WindowsShell class

	/// <summary>
	/// Exposes methods available at the Windows Shell level
	/// </summary>
	public sealed class WindowsShell
	{
		/// <summary>
		/// Retrieves the icon of a particular file.
		/// </summary>
		/// <param name="_filePath">Fully qualified file or path name</param>
		/// <param name="_isFile">Flag indicating to retrieve a file icon or a folder icon</param>
		/// <param name="_iconSize">Size of the icon to retrieve</param>
		public static System.Drawing.Icon GetIcon(string _filePath, bool _isFile, IconSize _iconSize) {
			// Get icon of any individual file using Win32Shell class
			System.Drawing.Icon iIcon = Win32Shell.GetIcon(_filePath, _isFile, _iconSize);

			// Return the icon found
			if(iIcon != null) {
				// The generic fallback passes "file" or "folder" as the path; because the lookup
				// uses SHGFI_USEFILEATTRIBUTES, the shell needs no such file on disk and answers
				// from the attribute alone.
				return iIcon;
			}
		   	
		   	// Returns a generic icon
		   	return WindowsShell.GetIcon(_isFile ? "file" : "folder", _isFile, _iconSize);
		}
		
		/// <summary>
		/// Alpha blends the specified icon and the background icon into a bitmap
		/// </summary>
		public static System.Drawing.Icon AlphaBlend(System.Drawing.Icon _icon, float _alpha) {
			// A null icon fails here instead of inside ToBitmap.
			if(_icon == null) {
				throw new ArgumentNullException("_icon");
			}
			// Values outside 0.0-1.0 are rejected before any bitmap is built, so no drawing
			// objects are created for bad input.
			if(_alpha < 0 || _alpha > 1) {
				throw new ArgumentException("The alpha value should be withing the range of 0.0-1.0.");
			}

			// Rows are red, green, blue, alpha and the translation row; only the alpha diagonal
			// differs from identity.
			float[][] ptsArray_Code = new float[][] {  
			
				new float[]{ 1.0f, 0.0f, 0.0f, 0.0f, 0.0f },
				new float[]{ 0.0f, 1.0f, 0.0f, 0.0f, 0.0f },
				new float[]{ 0.0f, 0.0f, 1.0f, 0.0f, 0.0f },
				new float[]{ 0.0f, 0.0f, 0.0f, _alpha, 0.0f },
				new float[]{ 0.0f, 0.0f, 0.0f, 0.0f, 1.0f }
			};
			
			//the ColorMatrix is a 5x5 color matrix which we will input into the ImageAttributes
			
			System.Drawing.Imaging.ColorMatrix	matrix = new System.Drawing.Imaging.ColorMatrix(ptsArray_Code);
												
			//create image attributes
			
			System.Drawing.Imaging.ImageAttributes imageAtt = new System.Drawing.Imaging.ImageAttributes();

			//Next we set the color matrix of the image attributes to our newly created color matrix

			imageAtt.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default,	System.Drawing.Imaging.ColorAdjustType.Bitmap);

			//Using the stream of our alpha icon we create a new Bitmap

			Bitmap transparentBitmap = _icon.ToBitmap();

			//Then we create another bitmap, this will hold our new image with the with the changed alpha values

			Bitmap newImage = new Bitmap(_icon.Width, _icon.Height);

			//Here we create a Graphics object from our target bitmap
			Graphics gr = Graphics.FromImage(newImage);

			//And now we just draw the image
			gr.DrawImage(transparentBitmap, new Rectangle(0, 0, transparentBitmap.Width,
					transparentBitmap.Height), 0, 0, transparentBitmap.Width,
					transparentBitmap.Height, GraphicsUnit.Pixel, imageAtt);

			//Release all used resources

			gr.Dispose();

			// The 4x4 entry of the matrix scales each pixel's alpha by _alpha, so 0.5 turns an
			// opaque pixel (255) into 128 and leaves colour channels unchanged; 0 gives a fully
			// clear icon and 1 an unchanged copy.
			return System.Drawing.Icon.FromHandle(newImage.GetHicon());
		}
	}

	#endregion // WindowsShell class

}
