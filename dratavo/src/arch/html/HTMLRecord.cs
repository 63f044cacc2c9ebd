/*
 * Builds one HTML table row from an ordered list of cells, each with a width, a bold flag and
 * text. It writes the row as <tr> markup into a StringWriter that HTMLTable owns. A row can take
 * its column widths from another row by position.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace dratavo.arch.html
{
	/// <summary>
	/// Summary description for HTMLRecord.
	/// </summary>
	public class HTMLRecord
	{
		/// <summary>
		/// Cells in the order they are written; every element is an HTMLField.
		/// </summary>
		private ArrayList mFields;

		public HTMLRecord()
		{
			mFields = new ArrayList();
		}

		public void addField(string aValue, int aWidth, bool isBold)
		{
			HTMLField field = new HTMLField();
			field.Width = aWidth;
			field.Bold = isBold;
			field.Value = aValue;
			mFields.Add(field);
		}

		public void addField(string aValue, bool isBold)
		{
			HTMLField field = new HTMLField();
			field.Width = 100;
			field.Bold = isBold;
			field.Value = aValue;
			mFields.Add(field);
		}

		public int getFieldWidth(int aFieldIndex)
		{
			HTMLField field = (HTMLField)mFields[aFieldIndex];
			return field.Width;
		}

		public void write(StringWriter aWriter)
		{
			write(aWriter, null);
		}

		/// <summary>
		/// When a default row is given, each cell's Width is overwritten in place by the default
		/// row's width at the same index, so the default row needs at least as many cells as this
		/// row.
		/// </summary>
		public void write(StringWriter aWriter, HTMLRecord aDefaultRecord)
		{
			aWriter.WriteLine("<tr>");
			for (int i = 0; i < mFields.Count; i++)
			{
				HTMLField field = (HTMLField)mFields[i];
				if (aDefaultRecord != null)
					field.Width = aDefaultRecord.getFieldWidth(i);
				writeField(field, aWriter);
			}
			aWriter.WriteLine("</tr>");
		}

		private void writeField(HTMLField aField, StringWriter aWriter)
		{
			aWriter.WriteLine("<td width=" + HTMLTable.QUOTE + Convert.ToString(aField.Width) + HTMLTable.QUOTE + ">");
			string value = "";
 
			// Cell text is written unescaped. For Width 100, Bold true and Value "Name" the output
			// is <td width="100"> and then <p align="left"> <b>Name</b></td>.
			value = "<p align=" + HTMLTable.QUOTE + "left" + HTMLTable.QUOTE + ">" + HTMLTable.SPACE; 
			if (aField.Bold == true)
				value += "<b>";
			value += aField.Value;
			if (aField.Bold == true)
				value += "</b>";
			value += "</td>";
			aWriter.WriteLine(value);
		}
	}

	public class HTMLField
	{
		public int Width;
		public bool Bold;
		public string Value;
	}
}
