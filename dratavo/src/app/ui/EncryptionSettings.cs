/*
 * Shows the stored encryption key, generates one when none is set, renders the key as a printable
 * HTML report and copies it to the clipboard. The caller runs init after construction to load the
 * current key. Each server call opens a connection from the connection manager and closes it after
 * use. The main button's caption doubles as state: once it equals ENCRYPTION_LABEL a key is known
 * to exist, and a click only shows a support message instead of generating another key. Errors in
 * init, key generation and report building are logged rather than shown.
 */
using System;
using System.Threading;
using System.IO;
using System.Text;
using System.Drawing;
using System.Web.UI;
using System.ComponentModel;
using System.Windows.Forms;
using dratavo.arch.lang;
using dratavo.apps.enterprise.reporting;

namespace dratavo.app.ui
{
    /// <summary>
    /// Summary description for EncryptionSettings.
    /// </summary>
    public class EncryptionSettings : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox mKeyEdit;
        private System.Windows.Forms.Button mPrintableKey;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button mCloseButton;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button mEncryptionButton;
        private System.Windows.Forms.Button mCopyToClipboardButton;
        /// <summary>
        /// This file name is appended to the system temp path, and FileMode.Create makes each print
        /// overwrite the previous report.
        /// </summary>
        private String _tempReportName = "swcdp.htm";

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// InitLang fills this label, and mConnectButton_Click compares the button caption against
        /// it to decide which action to take.
        /// </summary>
        private string ENCRYPTION_LABEL;

        public EncryptionSettings()
        {
            InitializeComponent();
            // InitLang runs after InitializeComponent because it writes captions into the controls
            // created there.
            InitLang();
        }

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
                CDPLang lang = CDPLang.GetCDPLang();

                mKeyEdit.Text = lang.GetString("T1297","Not Set.");
                mEncryptionButton.Text = lang.GetString("T1298","&Enable Encryption");
                mPrintableKey.Text = lang.GetString("T1629","&Printable Key");
                label2.Text = lang.GetString("T1300","AES 256-bit Encryption Key");
                mCloseButton.Text = lang.GetString("T1301","&Close");
                mCopyToClipboardButton.Text = lang.GetString("T1302","C&opy Key to Clipboard");
                this.Text = lang.GetString("T1303","Encryption Management");
                ENCRYPTION_LABEL = CDPLang.GetCDPLang().GetString("T1304","&Reset Encryption");
            }
            catch ( System.Exception e)
            {
                AppMonitor.getInstance().logException( e );
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EncryptionSettings));
            this.mKeyEdit = new System.Windows.Forms.TextBox();
            this.mEncryptionButton = new System.Windows.Forms.Button();
            this.mPrintableKey = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.mCloseButton = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.mCopyToClipboardButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mKeyEdit
            // 
            this.mKeyEdit.Location = new System.Drawing.Point(16, 56);
            this.mKeyEdit.Name = "mKeyEdit";
            this.mKeyEdit.ReadOnly = true;
            this.mKeyEdit.Size = new System.Drawing.Size(528, 20);
            this.mKeyEdit.TabIndex = 0;
            this.mKeyEdit.Text = "Not Set.";
            // 
            // mEncryptionButton
            // 
            this.mEncryptionButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mEncryptionButton.Location = new System.Drawing.Point(16, 88);
            this.mEncryptionButton.Name = "mEncryptionButton";
            this.mEncryptionButton.Size = new System.Drawing.Size(256, 24);
            this.mEncryptionButton.TabIndex = 17;
            this.mEncryptionButton.Text = "&Enable Encryption";
            this.mEncryptionButton.Click += new System.EventHandler(this.mConnectButton_Click);
            // 
            // mPrintableKey
            // 
            this.mPrintableKey.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mPrintableKey.Location = new System.Drawing.Point(280, 88);
            this.mPrintableKey.Name = "mPrintableKey";
            this.mPrintableKey.Size = new System.Drawing.Size(264, 24);
            this.mPrintableKey.TabIndex = 18;
            this.mPrintableKey.Text = "&Printable Key";
            this.mPrintableKey.Click += new System.EventHandler(this.mPrintableKey_Click);
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(96, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(448, 16);
            this.label2.TabIndex = 19;
            this.label2.Text = "AES 256-bit Encryption Key";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mCloseButton
            // 
            this.mCloseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mCloseButton.Location = new System.Drawing.Point(280, 120);
            this.mCloseButton.Name = "mCloseButton";
            this.mCloseButton.Size = new System.Drawing.Size(264, 24);
            this.mCloseButton.TabIndex = 20;
            this.mCloseButton.Text = "&Close";
            this.mCloseButton.Click += new System.EventHandler(this.mCloseButton_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(8, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 21;
            this.pictureBox1.TabStop = false;
            // 
            // mCopyToClipboardButton
            // 
            this.mCopyToClipboardButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mCopyToClipboardButton.Location = new System.Drawing.Point(16, 120);
            this.mCopyToClipboardButton.Name = "mCopyToClipboardButton";
            this.mCopyToClipboardButton.Size = new System.Drawing.Size(256, 24);
            this.mCopyToClipboardButton.TabIndex = 22;
            this.mCopyToClipboardButton.Text = "C&opy Key to Clipboard";
            this.mCopyToClipboardButton.Click += new System.EventHandler(this.mCopyToClipboardButton_Click);
            // 
            // EncryptionSettings
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(554, 152);
            this.Controls.Add(this.mCopyToClipboardButton);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.mCloseButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.mPrintableKey);
            this.Controls.Add(this.mEncryptionButton);
            this.Controls.Add(this.mKeyEdit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EncryptionSettings";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Encryption Management";
            this.ResumeLayout(false);

        }
        #endregion

        public void init()
        {
            try
            {
                dratavo.app.connection.DratavoClientConnection conn = dratavo.app.connection.manager.DratavoConnectionManager.GetConnection();
                string encyptionKey = conn.GetEncryptionKey();
                dratavo.app.connection.manager.DratavoConnectionManager.CloseConnection(conn);

                // A non-empty key switches the button into reset mode and shows the key; an empty
                // one shows the not-set text.
                if ( encyptionKey.Length > 0 )
                {
                    mEncryptionButton.Text = this.ENCRYPTION_LABEL;
                    mKeyEdit.Text = encyptionKey;
                }
                else
                    mKeyEdit.Text = CDPLang.GetCDPLang().GetString("T1297","Not Set.");
            }
            catch ( System.Exception e)
            {
                AppMonitor.getInstance().logException( e );
            }
        }

        private void mConnectButton_Click(object sender, System.EventArgs e)
        {
            // The caption equals this label after init has found a key or after a key was
            // generated here, so reaching this branch means a key already exists.
            if ( mEncryptionButton.Text.Equals(this.ENCRYPTION_LABEL) )
            {
                MessageBox.Show(CDPLang.GetCDPLang().GetString("T1305","Please contact PritaVio CDP technical support for further assistence."));
            }
            else
            {
                try
                {
                    // The caption changes only after the key has been both generated and stored
                    // with CryptoAction.Custom. If either call throws, the button stays in enable
                    // mode and another click retries.
                    dratavo.app.connection.DratavoClientConnection conn = dratavo.app.connection.manager.DratavoConnectionManager.GetConnection();
                    string encyptionKey = conn.GenerateEncryptionKey();
                    conn.SetEncryptionKey(dratavo.app.connection.CryptoAction.Custom,encyptionKey);
                    dratavo.app.connection.manager.DratavoConnectionManager.CloseConnection(conn);
                    
                    mKeyEdit.Text = encyptionKey;
                    mEncryptionButton.Text = this.ENCRYPTION_LABEL;
                }
                catch ( System.Exception ex)
                {
                    AppMonitor.getInstance().logException( ex );
                }
            }
        }

        private void mCloseButton_Click(object sender, System.EventArgs e)
        {
            // There is nothing left to commit on close, because a generated key is stored as soon
            // as it is created.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void mPrintableKey_Click(object sender, System.EventArgs e)
        {
            // The wait cursor stays up through the report build and the file write, and is
            // restored when the using block disposes it.
            using( DratavoCursor appCursor = new DratavoCursor(Cursors.WaitCursor) )
            {
                try
                {
                    EncryptionKeyReport report = new EncryptionKeyReport();
                    report.Build(new ManualResetEvent(false)); // we never interupt this...

                    // GetTempPath returns a path that ends in a directory separator, so plain
                    // concatenation puts the report directly in the temp folder.
                    String reportFile = System.IO.Path.GetTempPath() + this._tempReportName;
                    StringBuilder sb = new StringBuilder();
                    StringWriter sWriter = new StringWriter( sb );
                    HtmlTextWriter writer = new HtmlTextWriter ( sWriter );
                    report.RenderReport( writer );

                    // save it out...
                    System.IO.FileStream fs = new System.IO.FileStream( reportFile, FileMode.Create );
                    System.IO.StreamWriter sw = new StreamWriter( fs );
                    sw.Write ( sb.ToString() );
                    sw.Flush();
                    sw.Close();
                    // The saved HTML file is opened through Help.ShowHelp so the user can view and
                    // print it.
                    Help.ShowHelp( this,reportFile);
                }
                catch( System.Exception ex)
                {
                    AppMonitor.getInstance().logException( ex );
                }
            }
        }

        private void mCopyToClipboardButton_Click(object sender, System.EventArgs e)
        {
            // This copies whatever the key box shows, including the not-set text when no key
            // exists. Passing false means the data does not stay on the clipboard after the
            // application exits.
            System.Windows.Forms.Clipboard.SetDataObject(this.mKeyEdit.Text,false);
            System.Windows.Forms.MessageBox.Show(this,CDPLang.GetCDPLang().GetString("T1307","The encryption key has been copied to the Windows clipboard."), System.Windows.Forms.Application.CompanyName , MessageBoxButtons.OK, MessageBoxIcon.Information );
        }
    }
}
