using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using dratavo.arch.lang;

namespace dratavo.app.ui 
{
	/// <summary>
	/// An abstract view form to implement basic common functionality.
	/// </summary>
	public class ViewForm : System.Windows.Forms.Form, IView
	{
		/// <summary>
		/// A Container to hold all the forms which may be opened by an application so that they
		/// can be explicitly closed across the session of that application (typically after a logout).
		/// </summary>
		private static ArrayList Forms = new ArrayList();

		/// <summary>
		/// A way to close all the forms in a session without explicit form references.
		/// </summary>
		public static void closeAll()
		{
			// Works on a copy because Close can dispose a form, and Dispose removes it from Forms.
			// Removing entries from the list being walked would skip forms.
			ArrayList forms = (ArrayList)Forms.Clone();

			for (int counter = 0; counter < forms.Count; counter++)
			{
				System.Windows.Forms.Form form = (System.Windows.Forms.Form)forms[counter];
				form.Close();
			}

			// Empties the registry even for forms whose Close did not lead to Dispose.
			Forms.Clear();
		}

		/// <summary>
		/// Basic constructor.
		/// </summary>
		public ViewForm ()
		{
			// Every ViewForm registers itself here, so closeAll can reach it without a reference.
			InitializeComponent();

			// Add this form to the collection of forms.
			Forms.Add(this);
		}
		
		
		/// <summary>
		/// Gets a control (like a button or picture) from the view form.
		/// </summary>
		/// <param name="aName">The name of the control.</param>
		/// <returns>The control found referenced by itss name.</returns>
		public Control getControl(string aName)
		{
			// Depth-first search by Name in child order; returns the first match or null. The
			// form's own name is not checked.
			for(int index = 0; index < this.Controls.Count; index++)
			{
				Control ctrl = this.Controls[index];

				if(ctrl.Name.Equals(aName))
				{
					return ctrl;					
				}
				else
				{
					Control new_ctrl = getControl(aName, ctrl);

					if(new_ctrl != null)
					{
						return new_ctrl;	
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets a control from its parent.
		/// </summary>
		/// <param name="aName">The name of the control.</param>
		/// <param name="aControl">the parent control.</param>
		private Control getControl(string aName, Control aControl)
		{
			for(int index = 0; index < aControl.Controls.Count; index++)
			{
				Control temp = aControl.Controls[index];

				if(temp.Name.Equals(aName))
				{
					return temp;					
				}
				else
				{
					temp = getControl(aName, temp);

					if(temp != null)
					{
						return temp;	
					}
				}
			}

			return null;	
		}

		public Control getUI()
		{
			return this;
		}

		/// <summary>
		/// Unregisters the form after base disposal, so closeAll never reaches a disposed form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
	
			base.Dispose(disposing);

			// Serialises removals on the shared static list.
			lock(Forms)
			{
				if(Forms.Contains(this))
				{
					Forms.Remove(this);
				}
			}
		}

		/// <summary>
		/// Initializes all the controls contained by this form.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Name = "ViewForm";
			this.Text = "BaseForm";
			this.Resize += new System.EventHandler(this.ViewForm_Resize);
		}

		/// <summary>
		/// Handles the resizing of this form; takes no action.
		/// </summary>
		/// <param name="sender">The sender of this event.</param>
		/// <param name="e">The event args.</param>
		private void ViewForm_Resize(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// The components used by this form.
		/// </summary>
		private System.ComponentModel.Container components = null;
	}
}
