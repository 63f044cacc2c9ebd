/*
 * Keeps the full text of each label in a static table keyed by window handle, under a lock, so
 * that a trimmed label can be restored. setLabel replaces any earlier text, and looking up an
 * unknown handle returns an empty string.
 */
using System;
using System.Collections;

namespace dratavo.app.ui
{
	public class LabelWrapRegistry
	{
		public LabelWrapRegistry()
		{
		}
	
		public static void setLabel(int aHandle, string aText)
		{
			lock(mLookups)
			{
				if(mLookups.Contains(aHandle))
				{
					mLookups.Remove(aHandle);
				}
				
				mLookups.Add(aHandle, aText);
			}
		}
		
		public static string getLabelText(int aHandle)
		{
			string retValue = "";
			
			lock(mLookups)
			{
				if(mLookups.Contains(aHandle))
				{
					retValue = (string) mLookups[aHandle];
				}
			}
			
			return retValue;
		}
		
		public static void cleanUpRegistry(int aHandle)
		{
			lock(mLookups)
			{
				if(mLookups.Contains(aHandle))
				{
					mLookups.Remove(aHandle);
				}
			}
		}
		
		private static Hashtable mLookups = new Hashtable();
	}
}
