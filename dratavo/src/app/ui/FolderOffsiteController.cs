/*
 * Wraps a FolderOffsiteControl so callers can set and read the offsite flag without touching
 * controls. setOffsiteStatus fills the checkbox and caption, and getOffsiteStatus returns the
 * box's state, which FolderOffsiteCommand reads after an accepted dialog.
 */
using System;
using System.Windows.Forms;
using dratavo.app.connection;
using dratavo.arch.lang;

namespace dratavo.app.ui
{
	public class FolderOffsiteController : Controller
	{
		public static readonly String CHECKBOX = "mCheckBox";
		public static readonly String LABEL = "mOffsiteLabel";

		protected CheckBox mCheckBox;
		protected Label mOffsiteLabel;

		public FolderOffsiteController() : base(new FolderOffsiteControl())
		{
			mCheckBox = (CheckBox) mView.getControl(CHECKBOX);
			mCheckBox.CheckedChanged += new EventHandler(checkBoxChanged);
			mOffsiteLabel = (Label) mView.getControl(LABEL);	
		}

		public void setOffsiteStatus( bool aStatus, String aTitle )
		{
			// Assigning a value that differs from the current one raises CheckedChanged.
			mCheckBox.Checked = aStatus;
			mOffsiteLabel.Text = aTitle;
		}

		private void checkBoxChanged(Object sender, EventArgs e)
		{
		}

		public bool getOffsiteStatus()
		{
			return mCheckBox.Checked;
		}
	}
}
