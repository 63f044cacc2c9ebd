using System.Windows.Forms;

using dratavo.app.connection;

namespace dratavo.app.ui 
{
	/// <summary>
	/// A controller that acts as a generic display container for embeding other controllers.
	/// </summary>
	public class ContainerController : Controller
	{
		/// <summary>
		/// The name to tag the header label widget.
		/// </summary>
		public static readonly string	TITLE = "mTitleLabel";
		/// <summary>
		/// The name to tag the main panel widget.
		/// </summary>
		public static readonly string	MAIN_PANEL = "mMainPanel";

		/// <summary>
		/// The title label.
		/// </summary>
		protected Label		mTitleLabel;
		/// <summary>
		/// The main panel where the content is held.
		/// </summary>
		protected Panel		mMainPanel;
		
		/// <summary>
		/// A container that can paint a custom header and embed some sort of content inside.
		/// </summary>
		/// <param name="aView">THe view form for this controller.</param>
		public ContainerController(IView aView) : base(aView)
		{
			// The view needs controls named by TITLE and MAIN_PANEL. A missing one leaves the
			// field null, and a control of the wrong type makes the cast throw.
			init();
		}

		/// <summary>
		/// A container controller and view with a header
		/// </summary>
		/// <param name="aView">The view form controlling this content.</param>
		/// <param name="aChildController">The controller for the embedded content.</param>
		public ContainerController(IView aView, Controller aChildController) : base(aView)
		{
			init();
			// init comes first, because addMain uses mMainPanel.
			addMain(aChildController);
		}

		/// <summary>
		/// Common initialization.
		/// </summary>
		private void init()
		{
			mTitleLabel = (Label)mView.getControl(TITLE);
			mMainPanel = (Panel)mView.getControl(MAIN_PANEL);
		}

		/// <summary>
		/// Adds a main content panel to the container hosted in the form.
		/// </summary>
		/// <param name="aMainController">The main panel used for housing the content.</param>
		public virtual void addMain(Controller aMainController)
		{
			// The form takes the content's size plus the title height. For example, content of
			// 300x200 with a 24-high title gives 300x224.
			Control ctrl = aMainController.getView().getUI();
			this.getView().getUI().Width = ctrl.Width;
			this.getView().getUI().Height = ctrl.Height;


			if(mTitleLabel != null)
			{
				getView().getUI().Height += mTitleLabel.Height;
			}

			ctrl.Dock = System.Windows.Forms.DockStyle.Fill;
			// Requires the main panel; if it was not found, this throws.
			mMainPanel.Controls.Add(ctrl);
			
			// Added as a child last, so this container becomes the content's parent and
			// setContainerTitle on the content reaches setTitle.
			addChild(aMainController);
		}

		/// <summary>
		/// Set the title name of this container usually the same as the content title.
		/// </summary>
		/// <param name="aTitle">The title for this container.</param>
		public virtual void setTitle(string aTitle)
		{
			// Requires the title label; a view without one makes this throw.
			mTitleLabel.Text = aTitle;
		}
	} // End Class
} // End Namespace
