/*
 * A modal form that lists the default policy and every named policy in a drop-down and returns the
 * user's choice. initialize must run before ShowDialog: it fills the combo box and a
 * name-to-Policy Hashtable in the same order, puts a translated default label at row 0, and
 * selects the row matching the agent's current policy. getSelectedPolicy maps the chosen row back
 * to a Policy, and the two buttons set DialogResult and close the form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using dratavo.arch;
using dratavo.arch.lang;

using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
    /// <summary>
    /// Dialog box to select the policy of a client.
    /// </summary>
    public class PolicySelectionDialog : Form
    {
        private System.Windows.Forms.Label mTitleLabel;
        private System.Windows.Forms.Button mAcceptButton;
        private System.Windows.Forms.Button mCancelButton;
        private System.Windows.Forms.ComboBox mPolicyComboBox;
        /// <summary>
        /// Maps each policy name shown in the combo box to its Policy object.
        /// </summary>
        private Hashtable mPolicyLookup;
        /// <summary>
        /// Kept separately because row 0 shows a translated label, not a policy name.
        /// </summary>
        private Policy mDefaultPolicy;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public PolicySelectionDialog()
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            mPolicyLookup = new Hashtable();

            // InitLang must follow InitializeComponent because it writes to controls created
            // there.
            InitLang();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitLang()
        {
            try
            {
                CDPLang l = CDPLang.GetCDPLang();

                mTitleLabel.Text = l.GetString("T1610", "Current Policy") + ":";
                mAcceptButton.Text = l.GetString("T1611", "&Update");
                mCancelButton.Text = l.GetString("T1156", "&Cancel");
                this.Text = l.GetString("T1612", "Select Policy");

            }
            catch (Exception e)
            {
                // If localization fails, the designer's English texts stay in place and the dialog
                // still opens.
                AppMonitor.getInstance().logException(e);
            }
        }

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mTitleLabel = new System.Windows.Forms.Label();
            this.mAcceptButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mPolicyComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mTitleLabel
            // 
            this.mTitleLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.mTitleLabel.Location = new System.Drawing.Point(10, 10);
            this.mTitleLabel.Name = "mTitleLabel";
            this.mTitleLabel.Size = new System.Drawing.Size(252, 22);
            this.mTitleLabel.TabIndex = 0;
            this.mTitleLabel.Text = "Current Policy:";
            this.mTitleLabel.Click += new System.EventHandler(this.mTitleLabel_Click);
            // 
            // mAcceptButton
            // 
            this.mAcceptButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mAcceptButton.Location = new System.Drawing.Point(64, 64);
            this.mAcceptButton.Name = "mAcceptButton";
            this.mAcceptButton.Size = new System.Drawing.Size(96, 24);
            this.mAcceptButton.TabIndex = 2;
            this.mAcceptButton.Text = "&Update";
            this.mAcceptButton.Click += new System.EventHandler(this.mAcceptButton_Click);
            // 
            // mCancelButton
            // 
            this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mCancelButton.Location = new System.Drawing.Point(168, 64);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(96, 24);
            this.mCancelButton.TabIndex = 3;
            this.mCancelButton.Text = "&Cancel";
            this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
            // 
            // mPolicyComboBox
            // 
            this.mPolicyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mPolicyComboBox.Location = new System.Drawing.Point(8, 32);
            this.mPolicyComboBox.Name = "mPolicyComboBox";
            this.mPolicyComboBox.Size = new System.Drawing.Size(256, 21);
            this.mPolicyComboBox.TabIndex = 4;
            // 
            // PolicySelectionDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(272, 94);
            this.Controls.Add(this.mPolicyComboBox);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mAcceptButton);
            this.Controls.Add(this.mTitleLabel);
            this.DockPadding.All = 10;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PolicySelectionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Policy";
            this.ResumeLayout(false);

        }
		#endregion
     
        public void initialize(Policy[] aPolicyList, Policy aDefaultPolicy, Policy aClientPolicy)
        {
            int lSelectedIndex = 0;

            mPolicyComboBox.Items.Add(CDPLang.GetCDPLang().GetString("T1138", "Default Policy"));
            // The default policy is keyed by its name, so aPolicyList must not repeat that name or
            // any other; Hashtable.Add throws ArgumentException on a duplicate key, and calling
            // initialize twice fails for the same reason.
            mPolicyLookup.Add(aDefaultPolicy.Name, aDefaultPolicy);
            mDefaultPolicy = aDefaultPolicy;

            // A null client policy, or one named like the default, selects row 0.
            if (aClientPolicy == null || aClientPolicy.Name == aDefaultPolicy.Name)
            {
                aClientPolicy = aDefaultPolicy;
                lSelectedIndex = 0;
            }

            for (int i = 0; i < aPolicyList.Length; i++)
            {
                Policy lPolicy= aPolicyList[i];
                mPolicyComboBox.Items.Add(lPolicy.Name);
                mPolicyLookup.Add(lPolicy.Name, lPolicy);

                // For example, with policies ["Gold", "Silver"] and a client on "Silver", the
                // match at i = 1 selects row 2.
                if (lPolicy.Name == aClientPolicy.Name)
                {
                    // Add 1 to account for default policy always at index 0
                    lSelectedIndex = i + 1;
                }
            }

            // If no listed name matches, the index stays 0 and the default row is selected.
            mPolicyComboBox.SelectedIndex = lSelectedIndex;
        }

        public Policy getSelectedPolicy()
        {
            int lIndex = mPolicyComboBox.SelectedIndex;
            // Row 0 shows a translated label rather than the default policy's name, so it is
            // resolved directly instead of through the lookup.
            if (lIndex == 0)
            {
                return mDefaultPolicy;
            }
            // Rows after 0 show policy names, which are the lookup keys filled in initialize.
            String lPolicyName = (string)mPolicyComboBox.Items[lIndex];
            Policy lPolicy = (Policy)mPolicyLookup[lPolicyName];
            return lPolicy;
        }

        /* EVENTS */

        private void mAcceptButton_Click(object sender, System.EventArgs e)
        {
            // ShowDialog returns this value, which callers compare against DialogResult.OK.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;

            this.Close();
        }

        private void mCancelButton_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;

            this.Close();	
        }

        private void mTitleLabel_Click(object sender, System.EventArgs e)
        {
        }
    }
}
