using System;
using System.Collections;
using System.Windows.Forms;

namespace dratavo.app.ui 
{
	/// <summary>
	/// Class that manages the interaction of the UI components via update events.
	/// </summary>
	public class Controller
	{
		/// <summary>
		/// Message to indicate a controller has been started.
		/// </summary>
		protected static readonly byte	START = 0;
		/// <summary>
		/// Message to indicate a controller has been stopped.
		/// </summary>
		protected static readonly byte	STOP = 0;
		/// <summary>
		/// The view representing this controller.
		/// </summary>
		protected IView	mView;
		/// <summary>
		/// Parent for this controller in a controller hierarchy.
		/// </summary>
		protected Controller mParent;
		/// <summary>
		/// Children of this controller in a controller hierarchy.
		/// </summary>
		private ArrayList mChildren;

		/// <summary>
		/// The root controller.
		/// </summary>
		public static Controller	Root = new Controller();

		/// <summary>
		/// A custom built controller.
		/// </summary>
		/// <param name="aView">The view assocaited with this controller.</param>
		public Controller(IView aView)
		{
			mChildren = new ArrayList();
			mParent = null;

			// Every controller built with a view is attached to Root. Root itself comes from the
			// parameterless constructor, so it is never added to itself.
			Controller.Root.addChild(this);

			mView = aView;
		}		

		/// <summary>
		/// Resets the view associated with this controller to a new view.
		/// </summary>
		/// <param name="aView">The new view for this controller.</param>
		public void resetView(IView aView)
		{
			mView = aView;
		}

		/// <summary>
		/// A new empty controller.
		/// </summary>
		public Controller()
		{
			mChildren = new ArrayList();
			mParent = null;
		}

		/// <summary>
		/// Starts this controller.
		/// </summary>
		public virtual void start()
		{
			// Depth-first over the children in the order they were added; the base class does no
			// work of its own.
			for(int index = 0; index < mChildren.Count; index++)
			{
				Controller child = (Controller) mChildren[index];
				child.start();
			}
		}
		
		/// <summary>
		/// Stops this controller.
		/// </summary>
		public virtual void stop()
		{
			for(int index = 0; index < mChildren.Count; index++)
			{
				Controller child = (Controller) mChildren[index];
				child.stop();
			}
		}
		
		/// <summary>
		/// Updates this controller.
		/// </summary>
		/// <param name="aMessage">The message indicating what should occur on update.</param>
		/// <param name="aHint">Any additional context needed for this update.</param>
		public virtual void update(byte aMessage, Object aHint)
		{
			// APP_STOPPED stops this controller and its subtree, then closes its view if that view
			// is a Form.
			if(aMessage == AppMonitor.APP_STOPPED){
				this.stop();
				this.shutdown();
			}
		}

		/// <summary>
		/// Tears down this controller and its view.
		/// </summary>
		private void shutdown()
		{
			Control ctrl = this.getView().getUI();
			
			// Only a Form view is closed; any other view is left as it is.
			if(ctrl is Form)
			{
				Form form = (Form) ctrl;
				form.Close();
			}
		}

		/// <summary>
		/// Adds a child controller to this controller using a parent-child tree structure.
		/// </summary>
		/// <param name="aController">The child controller to add.</param>
		public void addChild(Controller aController)
		{
			// Null is ignored. Duplicates are not checked, so a controller added twice is started,
			// stopped and updated twice.
			if(aController != null)
			{
				mChildren.Add(aController);
				aController.setParent(this);
			}
		}

		/// <summary>
		/// Sets the parent for a particular controller.
		/// </summary>
		/// <param name="aController">The controller to identify as a parent.</param>
		public void setParent(Controller aController)
		{
			// Null is ignored, so a parent can be replaced but never cleared.
			if(aController != null)
			{
				mParent = aController;
			}
		}

		/// <summary>
		/// Get the view associted with this controller.
		/// </summary>
		/// <returns>The view associated with this controller.</returns>
		public IView getView()
		{
			return mView;
		}

		/// <summary>
		/// A way to notify child controllers of updates.
		/// </summary>
		/// <param name="aChange">The simple change representative.</param>
		/// <param name="aHint">The context of the change.</param>
		public void notifyChildren(byte aChange, Object aHint)
		{
			// Reaches direct children only. Deeper levels get the message only if a child's update
			// passes it on.
			for(int index = 0; index < mChildren.Count; index++)
			{
				Controller child = (Controller) mChildren[index];
				child.update(aChange, aHint);
			}
		}

		/// <summary>
		/// Sets the title on the parent container.
		/// </summary>
		/// <param name="aTitle">The title to dsiplay on this controller's parent.</param>
		protected void setContainerTitle(string aTitle)
		{
			// Does nothing unless the parent is a ContainerController.
			if(mParent != null && mParent is ContainerController)
			{
				ContainerController parentContainer = (ContainerController) mParent;
				parentContainer.setTitle(aTitle);
			}
		}

		/// <summary>
		/// Sets the accept button for the parent dialog.
		/// </summary>
		/// <param name="aAcceptState">Whether to enable or disable the 
		/// accept button on the parent.</param>
		protected void setDialogAcceptState(bool aAcceptState)
		{
			// Does nothing unless the parent is a DialogController.
			if(mParent != null && mParent is DialogController)
			{
				DialogController dialogController = (DialogController) mParent;
				dialogController.setAcceptState(aAcceptState);
			}
		}

		/// <summary>
		/// Closes this controller's parent dialog.
		/// </summary>
		protected void closeDialog()
		{
			// set dialog variables
			if(mParent != null && mParent is DialogController)
			{ 
				DialogController dialogController = (DialogController) mParent;
				dialogController.close();
			}				
		}
	} // End Class
}
