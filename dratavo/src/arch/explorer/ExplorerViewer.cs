using System;
using System.Windows.Forms;

using dratavo.app.ui;

namespace dratavo.arch.explorer
{
	/// <summary>
	/// Base of the detail pane shown beside an explorer list: a title with notes and the view's
	/// commands, which also make up the list's context menu. Each view re-initialises the shared
	/// pane (ExplorerView.mViewer) through newInit and addCommand; subclasses do the showing.
	/// </summary>
	public class ExplorerViewer : ViewControl
	{
		protected PictureBox mTitleImage;

		public ExplorerViewer()
		{
		}

		public virtual ContextMenu getContextMenu()
		{
			return null;
		}

		public virtual void newInit(PictureBox aTitleImage, string aTitleLabel, string aNoteLabel, string aAdditionalLabel)
		{
		}

		public virtual void addCommand(PictureBox aImage, string aLabel, EventHandler aEventHandler, bool isEnabled)
		{
		}
	}
}
