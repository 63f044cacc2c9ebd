/*
 * Wraps a dialog form taken from a view and wires its accept and cancel buttons, so that a modal
 * show returns whether the user accepted. init must run first, because it fetches the form and
 * both buttons by name from the view. The controller's start runs once, on the form's first
 * activation, and stop runs when either button closes the form. The accepted flag is shared by the
 * button handlers, setAcceptState and isAccepted.
 */
using System;
using System.Windows.Forms;

namespace dratavo.app.ui
{
	public class DialogController : ContainerController
	{
		public DialogController() : base(new ComplexDialog())
		{
			init();
		}
		
		public DialogController(IView aView) : base(aView)
		{
			init();
		}
		
		public bool show()
		{			
			// ShowDialog blocks until the form closes, so the returned flag reflects the last
			// button click or setAcceptState call.
			mForm.ShowDialog();	

			return isAccepted();
		}
		
		public static readonly string ACCEPT_BUTTON = "mAcceptButton";
		public static readonly string CANCEL_BUTTON = "mCancelButton";
		
		public void init()
		{
			mForm = (Form)mView.getUI();
			// Activated fires every time the window gains focus, so dialogCallBackStart checks
			// mActivatedState to run start only the first time.
			mForm.Activated += new System.EventHandler(dialogCallBackStart);
			mAcceptedState = false;

			mAcceptButton = (Button)mView.getControl(ACCEPT_BUTTON);
			mAcceptButton.Click  += new System.EventHandler(acceptClickEvent);
			
			mCancelButton = (Button)mView.getControl(CANCEL_BUTTON);
			mCancelButton.Click  += new System.EventHandler(cancelClickEvent);
			
			mActivatedState = false;
		}
		
		public override void addMain(Controller aMainController)
		{
			Control aMainControl = aMainController.getView().getUI();
			int width = 0;
			
			if(width < aMainControl.Width)
			{
				width = aMainControl.Width;
			}
						
			getView().getUI().Width = width;
			// Height grows by the main control's height, so calling this twice stacks both
			// heights. The main panel, docked at the top, grows with it.
			getView().getUI().Height = aMainControl.Height + getView().getUI().Height;
			mMainPanel.Height += aMainControl.Height;
			
			aMainControl.Dock = DockStyle.Fill;
						
			mMainPanel.Controls.Add(aMainControl);
			addChild(aMainController);
		}
		
		public void setAcceptState(bool aState)
		{
			mAcceptedState = aState;
			// Passing false also disables the accept button, so the user can only cancel until
			// true is set again.
			mAcceptButton.Enabled = mAcceptedState;
		}
		
		public bool isAccepted()
		{
			return mAcceptedState;
		}
		
		public override void setTitle(string aTitle)
		{
			mForm.Text = aTitle;
		}
		
		public void setAccept(string anAcceptLabel)
		{
			mAcceptButton.Text = anAcceptLabel;		
		}
		
		public void setCancel(string aCancelLabel)
		{
			mCancelButton.Text = aCancelLabel;		
		}
		
		public void hideAcceptButton()
		{
			mAcceptButton.Visible = false;
		}
		
		public void close()
		{
			mForm.Close();
		}
		
		protected virtual void acceptClickEvent(object sender, System.EventArgs e)
		{
			mAcceptedState = true;
			close();
			stop();
		}
		
		protected virtual void cancelClickEvent(object sender, System.EventArgs e)
		{
			mAcceptedState = false;
			close();
			stop();
		}

		private void dialogCallBackStart(object sender,EventArgs e)
		{
			if(!mActivatedState)
			{
				mActivatedState = true;
				start();
			}
		}
		
		protected bool mAcceptedState;
		protected Button mAcceptButton;
		protected Button mCancelButton;
		protected Form mForm;
		protected bool mActivatedState;
	}
}
