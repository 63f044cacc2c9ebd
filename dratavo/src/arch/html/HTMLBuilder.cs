/*
 * Generates an output file from a template stored as an embedded resource, swapping marker tokens
 * for values from a data source. Callers first call prep to set the static resource name,
 * destination path and source. Then build runs the source, reads the template line by line,
 * replaces the first marker on each line through replaceToken and writes the result. The outcome
 * goes into shared static state that getCompleteState reads under mLock, so another thread can
 * poll it while build runs.
 */
using System;
using System.IO;
using System.Reflection;

namespace dratavo.arch.html
{
	/// <summary>
	/// Summary description for HTMLBuilder.
	/// </summary>
	public class HTMLBuilder
	{
		#region builder prep and build methods

		/// <summary>
		/// Marker that opens a token; the token name runs from the character after it up to the
		/// next '&gt;'.
		/// </summary>
		private static readonly System.String DRATAVO_TOKEN = "<#?#";
		public static System.Byte COMPLETE_TRUE = 1;
		public static System.Byte COMPLETE_FALSE = 2;
		public static System.Byte COMPLETE_WITH_ERROR = 3;
		/// <summary>
		/// Holds one of the three COMPLETE_ values: prep resets it to COMPLETE_FALSE, and build
		/// sets it to COMPLETE_TRUE or COMPLETE_WITH_ERROR.
		/// </summary>
		private static System.Byte mCompleteState;

		private static string mTemplatePath;
		private static string mDestinationPath;
		private static IHTMLDataSource mHTMLSource;

		public static object mLock = new System.Object();

		public HTMLBuilder()
		{
		}
 
		public static void prep(System.String aTempPath, System.String aDestPath, IHTMLDataSource aHTMLSource)
		{
			mTemplatePath = aTempPath;
			mDestinationPath = aDestPath;
			mHTMLSource = aHTMLSource;

			mCompleteState = COMPLETE_FALSE;
		}

		public static void build()
		{
			FileStream fileStream = null;
			StreamWriter streamWriter = null;

			try
			{
				mHTMLSource.run();

				// An empty string here, when the resource is missing or unreadable, yields an
				// output file holding only the trailing blank line.
				string template = getTemplate();

				StringReader templateReader = new StringReader(template);

				FileInfo oFileInfo = new FileInfo(mDestinationPath);
				fileStream = oFileInfo.Open(FileMode.Create, FileAccess.Write, FileShare.None);

				streamWriter = new StreamWriter(fileStream);

				bool bEOF = false;

				string line;
				while (!bEOF)
				{
					line = templateReader.ReadLine();

					if (line == null)
					{
						break;
					}
					else
					{
						line = processToken(line);
					}

					streamWriter.WriteLine(line);
				}

				streamWriter.WriteLine("");
				streamWriter.Flush();
				streamWriter.Close();

				fileStream.Close();

				lock (mLock)
				{
					mCompleteState = COMPLETE_TRUE;
				}
			}

			catch (Exception oException)
			{
				System.Console.Out.WriteLine(oException.ToString());
				if (streamWriter != null)
				{
					streamWriter.Close();
				}

				if (fileStream != null)
				{
					fileStream.Close();
				}

				lock (mLock)
				{
					mCompleteState = COMPLETE_WITH_ERROR;
				}
			}
		}

		public static System.Byte getCompleteState()
		{
			System.Byte bTemp = COMPLETE_FALSE;

			lock (mLock)
			{
				bTemp = mCompleteState;
			}

			return bTemp;
		}

		private static string getTemplate()
		{
      
			string sTemplate = "";
			Stream oStreamReader = null;

			try
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				oStreamReader = assembly.GetManifestResourceStream(mTemplatePath);

				if (oStreamReader != null)
				{
					StreamReader myStreamReader = new StreamReader(oStreamReader);
					sTemplate = myStreamReader.ReadToEnd();

					myStreamReader.Close();
					oStreamReader.Close();
				}
			}
			catch
			{
			}

			return sTemplate;
		}

		private static string processToken(string aLine)
		{
			int iTokenIndex = aLine.IndexOf(DRATAVO_TOKEN);
			if (iTokenIndex != -1)
			{
				string s1 = "";

				if (iTokenIndex > 0)
				{
					s1 = aLine.Substring(0, iTokenIndex);
				}

				string token = getToken(iTokenIndex, aLine);
				// The +1 skips the closing '>'. For "ab<#?#X>cd" the index is 2, so the rest
				// starts at 2+1+4+1=8, giving "cd"; only the first marker on a line is replaced.
				string s2 = aLine.Substring(iTokenIndex + token.Length + DRATAVO_TOKEN.Length + 1);

				return s1 + mHTMLSource.replaceToken(token) + s2;
			}

			return aLine;
		}

		private static string getToken(int aTokenIndex, string aLine)
		{
			string sTemp = "";
			// A marker with no later '>' runs past the end of the line and throws, which build
			// records as COMPLETE_WITH_ERROR.
			for (int i = aTokenIndex + DRATAVO_TOKEN.Length; aLine[i] != '>'; i++)
			{
				sTemp = sTemp + aLine[i];
			}

			return sTemp;
		}

		#endregion
	}
}
