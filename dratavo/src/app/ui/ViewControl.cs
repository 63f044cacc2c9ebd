using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Resources;

namespace dratavo.app.ui
{
	/// <summary>
	/// This class provides generic view actions and services.
	/// </summary>
	public class ViewControl : System.Windows.Forms.UserControl, IView
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public ViewControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Retrieves a control by its name. This will iterate recursively downward within the
		/// control's controls and its child controls.
		/// </summary>
		/// <param name="aName">name of the control</param>
		/// <returns>the control if found, null otherwise</returns>
		public Control getControl( String aName )
		{
			// Depth-first search: each top-level control is checked by name before its
			// descendants. When names repeat, the first match in that order wins.
			for ( Int32 aInd=0; aInd<Controls.Count; aInd++ )
			{
				Control aControl = Controls[aInd];
				// The match is exact and case-sensitive, and a null aName never matches.
				if ( aControl.Name.Equals( aName ) )
				{
					return aControl;
				}
				Control aChildControl = getControl( aName, aControl );
				if ( aChildControl != null )
				{
					return aChildControl;
				}
			}
			return null;
		}
	
		/// <summary>
		/// Same walk one level down. It returns null when no descendant of aControl has the name.
		/// </summary>
		private Control getControl( String aName, Control aControl )
		{
			for ( Int32 aInd=0; aInd<aControl.Controls.Count; aInd++ )
			{
				Control aChildControl = aControl.Controls[aInd];
				if ( aChildControl.Name.Equals( aName ) )
				{
					return aChildControl;
				}
				aChildControl = getControl( aName, aChildControl );
				if ( aChildControl != null )
				{
					return aChildControl;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns this control as the view's UI.
		/// </summary>
		public Control getUI()
		{
			return this;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Helper method to resize all labels in this control.
		/// This should be used when the text to the control is changed.
		/// </summary>
		protected void resizeLabels()
		{
			// Labels are trimmed and not descended into. Every other control is searched for
			// nested labels, so labels inside a Label are not visited.
			for ( Int32 aInd=0; aInd<Controls.Count; aInd++ )
			{
				Control aControl = Controls[aInd];
				if ( aControl is Label )
				{
					UITools.trimLabelText( (Label)aControl );
				}
				else
				{
					resizeLabels( aControl );
				}
			}
		}

		/// <summary>
		/// Helper method to resize all child labels with the given control.
		/// This should be used when the text to the control is changed.
		/// </summary>
		protected void resizeLabels( Control aControl )
		{
			for ( Int32 aInd=0; aInd<aControl.Controls.Count; aInd++ )
			{
				Control aChildControl = aControl.Controls[aInd];
				if ( aChildControl is Label )
				{
					UITools.trimLabelText( (Label)aChildControl );
				}
				else
				{
					resizeLabels( aChildControl );
				}
			}
		}


		private void InitializeComponent()
		{
			// 
			// ViewControl
			// 
			this.Name = "ViewControl";
			this.Size = new System.Drawing.Size(504, 120);
		}
	}
}
