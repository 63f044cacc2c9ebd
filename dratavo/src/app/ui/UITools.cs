/*
 * Shortens a label's text to fit its width and ends it with "..", while keeping the full text in
 * LabelWrapRegistry so that every later trim starts from that full text. setLabelText stores the
 * text and trims it; trimLabelText restores the stored text and trims it again. It guesses a cut
 * from the average character width, then trims or grows the text one character at a time.
 */
using System.Windows.Forms;

namespace dratavo.app.ui
{
	public class UITools
	{
		public UITools()
		{

		}	
			
		public static void setLabelText(Label aLabel)
		{
			LabelWrapRegistry.setLabel(aLabel.Handle.ToInt32(), aLabel.Text);
			
			trimLabelText(aLabel);
		}
			
		public static void trimLabelText(Label aLabel)
		{
			string orgText = LabelWrapRegistry.getLabelText(aLabel.Handle.ToInt32());
			
			if(orgText.Length > 0)
			{
				aLabel.Text = orgText;
				
				if(aLabel.PreferredWidth > aLabel.Width)
				{
					// Example: a preferred width of 300 for 30 characters gives 10 per character;
					// 100 pixels too many means cutting 10 characters, which leaves 20.
					int aLetterWidth = aLabel.PreferredWidth / aLabel.Text.Length;
					int aLettersToCut = aLabel.PreferredWidth - aLabel.Width;
					int aDiv = aLettersToCut / aLetterWidth;
					
					string text = aLabel.Text;					
					int proposedLength = text.Length - aDiv;
					
					if(proposedLength < 0)
					{
						proposedLength = 0;
					}
					
                    aLabel.Text = text.Substring(0,proposedLength);
					
					if(aLabel.PreferredWidth > aLabel.Width)
					{
						UITools.trimLabelChars(proposedLength, text, aLabel);
						
						return;
					}
					
					UITools.addLabelChars(proposedLength, text, aLabel);
				}	
			}	
		}

		private static void trimLabelChars(int aProposedLength, string aText, Label aLabel)
		{			
			while(aLabel.PreferredWidth > aLabel.Width && aProposedLength > 0)
			{
				aProposedLength--;
				aLabel.Text = aText.Substring(0,aProposedLength);
			}
			
			// Two of the kept characters give way to "..", so 18 characters that fit become 16
			// plus "..".
			if(aProposedLength > 2)
			{
				aLabel.Text = aText.Substring(0,aProposedLength - 2) + "..";
			}
			else
			{
				aLabel.Text = "..";
			}
		}
		
		/// <summary>
		/// Grows the text while it still fits, keeps the longest length that fits, then ends it
		/// with "..".
		/// </summary>
		private static void addLabelChars(int aProposedLength, string aText, Label aLabel)
		{			
			while(aLabel.PreferredWidth <= aLabel.Width)
			{
				aProposedLength++;
				aLabel.Text = aText.Substring(0,aProposedLength);
			}
			// The loop stops one character past the fit, so this steps back to the last length
			// that fitted.
			aProposedLength--;
			
			if(aProposedLength > 2)
			{
				aLabel.Text = aText.Substring(0,aProposedLength - 2) + "..";
			}
			else
			{
				aLabel.Text = "..";
			}
		}
	}
}
