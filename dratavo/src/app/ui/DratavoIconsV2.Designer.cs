namespace dratavo.app.ui {
    
    
    /// <summary>
    /// Represents the Dratavo icons control
    /// </summary>
    public class DratavoIconsV2 : System.Windows.Forms.UserControl {
		
		public enum DratavoIcon {
			Add = 0,
			Alert,
			ApplicationBox,
			Back,
			Contact,
			Contacts,
			Cube,
			Cylinder,
			Document,
			Email,
			Folder,
			Forward,
			Help,
			Locked,
			NewFolder,
			OffsiteBackup1,
			OffsiteBackup2,
			OffsiteBackup3,
			Refresh,
			RemoveFile,
			RemoveFiles,
			RemoveFolder,
			Remove,
			Report,
			RestoreComputer,
			RestoreFile,
			RestoreFolder,
			Save,
			Schedule,
			Search,
			Server,
			ShareFolder,
			Status,
			UpDirectory
		};
		
		#region Fields
		
        private System.Windows.Forms.ImageList mImageList16;
        private System.ComponentModel.IContainer components;
		
		#endregion
        
        #region Constructor, dispose, and init
        //******************************************************************
        public DratavoIconsV2() {
            // Required for Windows Form Designer support
            this.InitializeComponent();
        }

        //******************************************************************
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if ((disposing && (this.components != null))) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        //******************************************************************
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DratavoIconsV2));
			this.mImageList16 = new System.Windows.Forms.ImageList(this.components);
			// 
			// mImageList16
			// 
			this.mImageList16.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mImageList16.ImageSize = new System.Drawing.Size(16, 16);
			this.mImageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList16.ImageStream")));
			this.mImageList16.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// DratavoIconsV2
			// 
			this.Name = "DratavoIconsV2";
		}
        #endregion
        
        #endregion
        
		#region Attributes
		
		public System.Windows.Forms.ImageList ImageList16 {
			get { return mImageList16; }
		}

		#endregion
    }
}
