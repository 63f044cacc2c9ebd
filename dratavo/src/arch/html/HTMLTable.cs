/*
 * Builds an HTML table in memory. startTable opens a fresh buffer and writes the <table> tag, and
 * rows are then appended through writeRecord or writeRecordDefault. endTable closes the tag, and
 * ToString returns the text. Every other method needs startTable to have run first, because until
 * then there is no buffer.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace dratavo.arch.html
{
	/// <summary>
	/// Summary description for HTMLTable.
	/// </summary>
	public class HTMLTable
	{
		private StringWriter mWriter;
		private HTMLRecord mDefaultRecord;

		public HTMLTable()
		{
			mWriter = null;
		}

		public void startDefaultTable()
		{
			// Border 1, full width (100%), no cell spacing and a cell padding of 2.
			startTable(1, 100, 0, 2);
		}

		public void startTable(int aBorder, int aWidth, int aCellSpacing, int aCellPadding)
		{
			// Each call starts a new buffer, so any earlier output is dropped.
			mWriter = new StringWriter();

			mWriter.WriteLine("<table border=" + 
				QUOTE +
				Convert.ToString(aBorder) +
				QUOTE +
				SPACE + 
				"cellspacing=" +
				QUOTE +
				Convert.ToString(aCellSpacing) +
				QUOTE +
				SPACE + 
				"bordercolor=" +
				QUOTE +
				"#000000" +
				QUOTE +
				SPACE + 
				"width=" + 
				QUOTE +
				Convert.ToString(aWidth) +
				"%" +
				QUOTE +
				SPACE +
				"id=" +                          
				QUOTE +
				"DratavoTable" +
				QUOTE + 
				SPACE +
				"cellpadding=" +
				QUOTE +
				Convert.ToString(aCellPadding) +
				QUOTE +
				SPACE + 
				"style=" +
				QUOTE +
				"font-size: 9pt" +
				QUOTE +
				">" );
		}
		
		public void writeRecord(HTMLRecord aRecord)
		{
			if (mDefaultRecord != null)
				aRecord.write(mWriter, mDefaultRecord);
			else
				aRecord.write(mWriter);
		}

		public void writeRecordDefault(HTMLRecord aRecord)
		{
			// The record is written with the previous default's widths before it becomes the
			// default whose widths later rows take.
			writeRecord(aRecord);
			mDefaultRecord = aRecord;
		}

		public void endTable()
		{
			mWriter.WriteLine("</table>");
		}

		public override string ToString()
		{
			return mWriter.ToString();
		}

		/// <summary>
		/// Also used by HTMLRecord when it builds cell attributes.
		/// </summary>
		public static string QUOTE = "\"";
		public static string SPACE = " ";
	}
}
