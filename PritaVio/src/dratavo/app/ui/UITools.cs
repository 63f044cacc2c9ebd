/*
 * Fits a label's text into its width by cutting it and ending it with "..". setLabelText stores
 * the full text in LabelWrapRegistry under the label's handle. trimLabelText restarts from that
 * stored text each time, so it can be called again without losing characters.
 */
using System.Windows.Forms;

namespace dratavo.app.ui
{
  public class UITools
  {
    #region Construction

    public UITools() 
    {
    }

    #endregion

    /// <summary>
    /// The text must be stored before trimming, because afterwards Label.Text holds the shortened
    /// version.
    /// </summary>
    public static void setLabelText(Label aLabel)
    {
      LabelWrapRegistry.setLabel(aLabel.Handle.ToInt32(), aLabel.Text);
      trimLabelText(aLabel);
    }

    public static void trimLabelText(Label aLabel)
    {
      string originalText = LabelWrapRegistry.getLabelText(aLabel.Handle.ToInt32());
      if (originalText.Length > 0)
      {
        aLabel.Text = originalText;
        if (aLabel.PreferredWidth > aLabel.Width)
        {
          // The first cut is estimated from the average character width. For example,
          // PreferredWidth 200 over 40 characters gives 5. A Width of 150 then overflows by 50, so
          // 10 characters are removed, leaving 30.
          int charWidth = aLabel.PreferredWidth / aLabel.Text.Length;

          int overflowWidth = aLabel.PreferredWidth - aLabel.Width;

          int numOfCharsToRemove = overflowWidth / charWidth;

          string text = aLabel.Text;

          int proposedLength = text.Length - numOfCharsToRemove;
          if (proposedLength < 0)
          {
            proposedLength = 0;
          }
          aLabel.Text = text.Substring(0, proposedLength);
          // The estimate is refined one character at a time: it shrinks while still too wide, or
          // grows while it still fits.
          if (aLabel.PreferredWidth > aLabel.Width)
          {
            trimLabelChars(proposedLength, text, aLabel);
          }
          else
          {
            addLabelChars(proposedLength, text, aLabel);
          }
        }
      }
    }

    private static void trimLabelChars(int aProposedLength, string aText, Label aLabel)
    {
      while (aLabel.PreferredWidth > aLabel.Width && aProposedLength > 0)
      {
        aProposedLength--;
        aLabel.Text = aText.Substring(0, aProposedLength);
      }
      // The last two kept characters are replaced by "..". With two or fewer kept characters, only
      // ".." remains.
      if (aProposedLength > 2)
      {
        aLabel.Text = aText.Substring(0, aProposedLength - 2) + "..";
      }
      else
      {
        aLabel.Text = "..";
      }
    }

    private static void addLabelChars(int aProposedLength, string aText, Label aLabel)
    {
      while (aLabel.PreferredWidth <= aLabel.Width)
      {
        aProposedLength++;
        aLabel.Text = aText.Substring(0, aProposedLength);
      }
      // The loop stops at the first length that overflows, so stepping back one gives the longest
      // length that fit.
      aProposedLength--;
      if (aProposedLength > 2)
      {
        aLabel.Text = aText.Substring(0, aProposedLength - 2) + "..";
      }
      else
      {
        aLabel.Text = "..";
      }
    }

  }
}
