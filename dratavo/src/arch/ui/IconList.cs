using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace dratavo.arch.ui
{
	/// <summary>
	/// Summary description for IconList.
	/// </summary>
	public sealed class IconList
	{
		// ---------- private fields ----------
        
		// --Image List and resource management members--
		public ImageList m_ImageList;
		private IconSize m_IconSize;

		// --Cache structures--
		// Keep track of indices already associated with a file type.
		// The first one is keyed off the file type and alpha blend
		// level. The other is keyed off the extension, and uses
		// the file type name as data.
		private Hashtable m_hIdx;
		private Hashtable m_hExtn;

		public IconList(ImageList _imageList, IconSize _iconSize)
		{
			m_ImageList = _imageList;
			m_IconSize = _iconSize;
			// Case-insensitive keys, so ".TXT" and ".txt" share one entry.
			m_hIdx = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
			m_hExtn = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
		}
        
		// ---------- public methods ----------
		public int GetIconIdx(string _filePath, bool _isFile, int _alphaBlend)
		{
			string sKey = null;
			string sType = null;
			string sExtn = null;
			int Idx = -1;

			// Validate parameters
			_alphaBlend = (_alphaBlend < 0 || _alphaBlend > 100) ? 0 : _alphaBlend;

			// Check if there's a single image for all files of this type.
			if (_isFile)
			{
				sExtn = System.IO.Path.GetExtension(_filePath);
				// Files with no extension, and folders, are never cached here, so the shell is
				// asked for the type on every call.
				if (sExtn != null && sExtn.Length > 0)
					sType = (string)m_hExtn[sExtn];
			}

			// If it's the first time or we don't know,
			// Get the file type name (eg "Text Document" for ".txt")
			if (sType == null || sType.Length == 0)
			{
				sType = Win32Shell.GetFileType(_filePath, _isFile);
				// Cache the name if it's a file type
				if (_isFile && sExtn != null && sExtn.Length > 0)
				{
					lock (this)
					{
						m_hExtn[sExtn] = sType;
					}
				}
			}

			// The key is the file type + alpha blend level
			sKey = sType + ":" + _alphaBlend.ToString() ;

			// Get the index of this file type in the image list.
			Idx = (m_hIdx.ContainsKey(sKey)) ? (int)m_hIdx[sKey] : -1;

			// If it's not been added, do it now.
			if (Idx < 0)
			{
				Icon ico;
				
				lock (this)
				{
					ico = WindowsShell.GetIcon(_filePath, _isFile, m_IconSize);

					// If not completely opaque, apply alpha blending
					if (_alphaBlend > 0)
						ico = WindowsShell.AlphaBlend(ico, (float)((_alphaBlend * 1.0) / 100.0));

					// Get the next free index and add the icon at that index
					Idx = m_ImageList.Images.Count;			
					m_ImageList.Images.Add(ico);

					// Store the index in the cache.
					m_hIdx[sKey] = Idx;
				}
			}

			return Idx;
		}
	}
}
