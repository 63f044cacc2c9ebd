namespace dratavo.app.ui {
    
    
    /// <summary>
    /// Represents the Dratavo icons control
    /// </summary>
    public class DratavoIcons : System.Windows.Forms.UserControl {
        
        // Holds a single instance of this UserControl throughout the duration of the running app
        public static DratavoIcons Items = new DratavoIcons();
        
        public System.Windows.Forms.PictureBox FolderBackupTitle;
        
        public System.Windows.Forms.PictureBox Add;
        
        public System.Windows.Forms.PictureBox ContactsTitle;
        
        public System.Windows.Forms.PictureBox Contact;
        
        public System.Windows.Forms.PictureBox FolderShare;
        
        public System.Windows.Forms.PictureBox FolderShareTitle;
        
        public System.Windows.Forms.PictureBox RemoveFolder;
        
        public System.Windows.Forms.PictureBox BackupOffsite;
        
        public System.Windows.Forms.PictureBox SaveToLocation;
        
        public System.Windows.Forms.PictureBox RootFolderTitle;
        
        public System.Windows.Forms.PictureBox RestoredDeletedFolder;
        
        public System.Windows.Forms.PictureBox RootFolderPolicyTitle;
        
        public System.Windows.Forms.PictureBox FolderTitle;
        
        public System.Windows.Forms.PictureBox FileBackupTitle;
        
        public System.Windows.Forms.PictureBox OffsiteDataTitle;
        
        public System.Windows.Forms.PictureBox OffsiteFolderTitle;
        
        public System.Windows.Forms.PictureBox OffsiteApplicationTitle;
        
        public System.Windows.Forms.PictureBox ChangeAppliance;
        
        public System.Windows.Forms.PictureBox StatusTitle;
        
        public System.Windows.Forms.PictureBox ApplicationBackupTitle;
        
        public System.Windows.Forms.PictureBox Application;
        
        public System.Windows.Forms.PictureBox RemoveMany;
        
        public System.Windows.Forms.PictureBox RemoveSingle;
        
        public System.Windows.Forms.PictureBox Item;
        
        public System.Windows.Forms.PictureBox PoliciesTitle;
        
        public System.Windows.Forms.PictureBox Policy;
        
        public System.Windows.Forms.PictureBox ClientsTitle;
        
        public System.Windows.Forms.PictureBox Client;
        
        public System.Windows.Forms.ImageList mImageList;
        
        private System.ComponentModel.IContainer components;
        
        public DratavoIcons() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if ((disposing && (this.components != null))) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Component Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DratavoIcons));
            this.FolderBackupTitle = new System.Windows.Forms.PictureBox();
            this.RemoveMany = new System.Windows.Forms.PictureBox();
            this.Add = new System.Windows.Forms.PictureBox();
            this.ContactsTitle = new System.Windows.Forms.PictureBox();
            this.Contact = new System.Windows.Forms.PictureBox();
            this.FolderShare = new System.Windows.Forms.PictureBox();
            this.FolderShareTitle = new System.Windows.Forms.PictureBox();
            this.RemoveFolder = new System.Windows.Forms.PictureBox();
            this.BackupOffsite = new System.Windows.Forms.PictureBox();
            this.SaveToLocation = new System.Windows.Forms.PictureBox();
            this.RootFolderTitle = new System.Windows.Forms.PictureBox();
            this.RootFolderPolicyTitle = new System.Windows.Forms.PictureBox();
            this.RestoredDeletedFolder = new System.Windows.Forms.PictureBox();
            this.FolderTitle = new System.Windows.Forms.PictureBox();
            this.FileBackupTitle = new System.Windows.Forms.PictureBox();
            this.OffsiteDataTitle = new System.Windows.Forms.PictureBox();
            this.OffsiteFolderTitle = new System.Windows.Forms.PictureBox();
            this.OffsiteApplicationTitle = new System.Windows.Forms.PictureBox();
            this.ChangeAppliance = new System.Windows.Forms.PictureBox();
            this.StatusTitle = new System.Windows.Forms.PictureBox();
            this.ApplicationBackupTitle = new System.Windows.Forms.PictureBox();
            this.Application = new System.Windows.Forms.PictureBox();
            this.RemoveSingle = new System.Windows.Forms.PictureBox();
            this.Item = new System.Windows.Forms.PictureBox();
            this.PoliciesTitle = new System.Windows.Forms.PictureBox();
            this.Policy = new System.Windows.Forms.PictureBox();
            this.ClientsTitle = new System.Windows.Forms.PictureBox();
            this.Client = new System.Windows.Forms.PictureBox();
            this.mImageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // FolderBackupTitle
            // 
            this.FolderBackupTitle.Image = ((System.Drawing.Image)(resources.GetObject("FolderBackupTitle.Image")));
            this.FolderBackupTitle.Location = new System.Drawing.Point(24, 48);
            this.FolderBackupTitle.Name = "FolderBackupTitle";
            this.FolderBackupTitle.Size = new System.Drawing.Size(24, 24);
            this.FolderBackupTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.FolderBackupTitle.TabIndex = 0;
            this.FolderBackupTitle.TabStop = false;
            // 
            // RemoveMany
            // 
            this.RemoveMany.Image = ((System.Drawing.Image)(resources.GetObject("RemoveMany.Image")));
            this.RemoveMany.Location = new System.Drawing.Point(168, 168);
            this.RemoveMany.Name = "RemoveMany";
            this.RemoveMany.Size = new System.Drawing.Size(16, 16);
            this.RemoveMany.TabIndex = 1;
            this.RemoveMany.TabStop = false;
            // 
            // Add
            // 
            this.Add.Image = ((System.Drawing.Image)(resources.GetObject("Add.Image")));
            this.Add.Location = new System.Drawing.Point(168, 152);
            this.Add.Name = "Add";
            this.Add.Size = new System.Drawing.Size(24, 16);
            this.Add.TabIndex = 2;
            this.Add.TabStop = false;
            // 
            // ContactsTitle
            // 
            this.ContactsTitle.Image = ((System.Drawing.Image)(resources.GetObject("ContactsTitle.Image")));
            this.ContactsTitle.Location = new System.Drawing.Point(24, 88);
            this.ContactsTitle.Name = "ContactsTitle";
            this.ContactsTitle.Size = new System.Drawing.Size(24, 24);
            this.ContactsTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ContactsTitle.TabIndex = 3;
            this.ContactsTitle.TabStop = false;
            // 
            // Contact
            // 
            this.Contact.Image = ((System.Drawing.Image)(resources.GetObject("Contact.Image")));
            this.Contact.Location = new System.Drawing.Point(168, 192);
            this.Contact.Name = "Contact";
            this.Contact.Size = new System.Drawing.Size(24, 16);
            this.Contact.TabIndex = 4;
            this.Contact.TabStop = false;
            // 
            // FolderShare
            // 
            this.FolderShare.Image = ((System.Drawing.Image)(resources.GetObject("FolderShare.Image")));
            this.FolderShare.Location = new System.Drawing.Point(168, 216);
            this.FolderShare.Name = "FolderShare";
            this.FolderShare.Size = new System.Drawing.Size(16, 16);
            this.FolderShare.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.FolderShare.TabIndex = 5;
            this.FolderShare.TabStop = false;
            // 
            // FolderShareTitle
            // 
            this.FolderShareTitle.Image = ((System.Drawing.Image)(resources.GetObject("FolderShareTitle.Image")));
            this.FolderShareTitle.Location = new System.Drawing.Point(72, 88);
            this.FolderShareTitle.Name = "FolderShareTitle";
            this.FolderShareTitle.Size = new System.Drawing.Size(24, 24);
            this.FolderShareTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.FolderShareTitle.TabIndex = 6;
            this.FolderShareTitle.TabStop = false;
            // 
            // RemoveFolder
            // 
            this.RemoveFolder.Image = ((System.Drawing.Image)(resources.GetObject("RemoveFolder.Image")));
            this.RemoveFolder.Location = new System.Drawing.Point(256, 232);
            this.RemoveFolder.Name = "RemoveFolder";
            this.RemoveFolder.Size = new System.Drawing.Size(24, 16);
            this.RemoveFolder.TabIndex = 7;
            this.RemoveFolder.TabStop = false;
            // 
            // BackupOffsite
            // 
            this.BackupOffsite.Image = ((System.Drawing.Image)(resources.GetObject("BackupOffsite.Image")));
            this.BackupOffsite.Location = new System.Drawing.Point(280, 256);
            this.BackupOffsite.Name = "BackupOffsite";
            this.BackupOffsite.Size = new System.Drawing.Size(16, 16);
            this.BackupOffsite.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BackupOffsite.TabIndex = 8;
            this.BackupOffsite.TabStop = false;
            // 
            // SaveToLocation
            // 
            this.SaveToLocation.Image = ((System.Drawing.Image)(resources.GetObject("SaveToLocation.Image")));
            this.SaveToLocation.Location = new System.Drawing.Point(256, 280);
            this.SaveToLocation.Name = "SaveToLocation";
            this.SaveToLocation.Size = new System.Drawing.Size(16, 16);
            this.SaveToLocation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.SaveToLocation.TabIndex = 9;
            this.SaveToLocation.TabStop = false;
            // 
            // RootFolderTitle
            // 
            this.RootFolderTitle.Image = ((System.Drawing.Image)(resources.GetObject("RootFolderTitle.Image")));
            this.RootFolderTitle.Location = new System.Drawing.Point(216, 16);
            this.RootFolderTitle.Name = "RootFolderTitle";
            this.RootFolderTitle.Size = new System.Drawing.Size(24, 24);
            this.RootFolderTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.RootFolderTitle.TabIndex = 1;
            this.RootFolderTitle.TabStop = false;
            // 
            // RootFolderPolicyTitle
            // 
            this.RootFolderPolicyTitle.Image = ((System.Drawing.Image)(resources.GetObject("RootFolderPolicyTitle.Image")));
            this.RootFolderPolicyTitle.Location = new System.Drawing.Point(216, 48);
            this.RootFolderPolicyTitle.Name = "RootFolderPolicyTitle";
            this.RootFolderPolicyTitle.Size = new System.Drawing.Size(24, 24);
            this.RootFolderPolicyTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.RootFolderPolicyTitle.TabIndex = 0;
            this.RootFolderPolicyTitle.TabStop = false;
            // 
            // RestoredDeletedFolder
            // 
            this.RestoredDeletedFolder.Image = ((System.Drawing.Image)(resources.GetObject("RestoredDeletedFolder.Image")));
            this.RestoredDeletedFolder.Location = new System.Drawing.Point(256, 304);
            this.RestoredDeletedFolder.Name = "RestoredDeletedFolder";
            this.RestoredDeletedFolder.Size = new System.Drawing.Size(24, 16);
            this.RestoredDeletedFolder.TabIndex = 10;
            this.RestoredDeletedFolder.TabStop = false;
            // 
            // FolderTitle
            // 
            this.FolderTitle.Image = ((System.Drawing.Image)(resources.GetObject("FolderTitle.Image")));
            this.FolderTitle.Location = new System.Drawing.Point(216, 80);
            this.FolderTitle.Name = "FolderTitle";
            this.FolderTitle.Size = new System.Drawing.Size(24, 24);
            this.FolderTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.FolderTitle.TabIndex = 11;
            this.FolderTitle.TabStop = false;
            // 
            // FileBackupTitle
            // 
            this.FileBackupTitle.Image = ((System.Drawing.Image)(resources.GetObject("FileBackupTitle.Image")));
            this.FileBackupTitle.Location = new System.Drawing.Point(376, 184);
            this.FileBackupTitle.Name = "FileBackupTitle";
            this.FileBackupTitle.Size = new System.Drawing.Size(24, 24);
            this.FileBackupTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.FileBackupTitle.TabIndex = 12;
            this.FileBackupTitle.TabStop = false;
            // 
            // OffsiteDataTitle
            // 
            this.OffsiteDataTitle.Image = ((System.Drawing.Image)(resources.GetObject("OffsiteDataTitle.Image")));
            this.OffsiteDataTitle.Location = new System.Drawing.Point(376, 56);
            this.OffsiteDataTitle.Name = "OffsiteDataTitle";
            this.OffsiteDataTitle.Size = new System.Drawing.Size(24, 24);
            this.OffsiteDataTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.OffsiteDataTitle.TabIndex = 13;
            this.OffsiteDataTitle.TabStop = false;
            // 
            // OffsiteFolderTitle
            // 
            this.OffsiteFolderTitle.Image = ((System.Drawing.Image)(resources.GetObject("OffsiteFolderTitle.Image")));
            this.OffsiteFolderTitle.Location = new System.Drawing.Point(376, 88);
            this.OffsiteFolderTitle.Name = "OffsiteFolderTitle";
            this.OffsiteFolderTitle.Size = new System.Drawing.Size(24, 24);
            this.OffsiteFolderTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.OffsiteFolderTitle.TabIndex = 14;
            this.OffsiteFolderTitle.TabStop = false;
            // 
            // OffsiteApplicationTitle
            // 
            this.OffsiteApplicationTitle.Image = ((System.Drawing.Image)(resources.GetObject("OffsiteApplicationTitle.Image")));
            this.OffsiteApplicationTitle.Location = new System.Drawing.Point(376, 24);
            this.OffsiteApplicationTitle.Name = "OffsiteApplicationTitle";
            this.OffsiteApplicationTitle.Size = new System.Drawing.Size(24, 24);
            this.OffsiteApplicationTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.OffsiteApplicationTitle.TabIndex = 15;
            this.OffsiteApplicationTitle.TabStop = false;
            // 
            // ChangeAppliance
            // 
            this.ChangeAppliance.Image = ((System.Drawing.Image)(resources.GetObject("ChangeAppliance.Image")));
            this.ChangeAppliance.Location = new System.Drawing.Point(256, 208);
            this.ChangeAppliance.Name = "ChangeAppliance";
            this.ChangeAppliance.Size = new System.Drawing.Size(16, 16);
            this.ChangeAppliance.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ChangeAppliance.TabIndex = 16;
            this.ChangeAppliance.TabStop = false;
            // 
            // StatusTitle
            // 
            this.StatusTitle.Image = ((System.Drawing.Image)(resources.GetObject("StatusTitle.Image")));
            this.StatusTitle.Location = new System.Drawing.Point(376, 120);
            this.StatusTitle.Name = "StatusTitle";
            this.StatusTitle.Size = new System.Drawing.Size(24, 24);
            this.StatusTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.StatusTitle.TabIndex = 17;
            this.StatusTitle.TabStop = false;
            // 
            // ApplicationBackupTitle
            // 
            this.ApplicationBackupTitle.Image = ((System.Drawing.Image)(resources.GetObject("ApplicationBackupTitle.Image")));
            this.ApplicationBackupTitle.Location = new System.Drawing.Point(376, 152);
            this.ApplicationBackupTitle.Name = "ApplicationBackupTitle";
            this.ApplicationBackupTitle.Size = new System.Drawing.Size(24, 24);
            this.ApplicationBackupTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ApplicationBackupTitle.TabIndex = 18;
            this.ApplicationBackupTitle.TabStop = false;
            // 
            // Application
            // 
            this.Application.Image = ((System.Drawing.Image)(resources.GetObject("Application.Image")));
            this.Application.Location = new System.Drawing.Point(256, 336);
            this.Application.Name = "Application";
            this.Application.Size = new System.Drawing.Size(16, 16);
            this.Application.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Application.TabIndex = 19;
            this.Application.TabStop = false;
            // 
            // RemoveSingle
            // 
            this.RemoveSingle.Image = ((System.Drawing.Image)(resources.GetObject("RemoveSingle.Image")));
            this.RemoveSingle.Location = new System.Drawing.Point(168, 240);
            this.RemoveSingle.Name = "RemoveSingle";
            this.RemoveSingle.Size = new System.Drawing.Size(16, 16);
            this.RemoveSingle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.RemoveSingle.TabIndex = 20;
            this.RemoveSingle.TabStop = false;
            // 
            // Item
            // 
            this.Item.Image = ((System.Drawing.Image)(resources.GetObject("Item.Image")));
            this.Item.Location = new System.Drawing.Point(144, 240);
            this.Item.Name = "Item";
            this.Item.Size = new System.Drawing.Size(16, 16);
            this.Item.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Item.TabIndex = 21;
            this.Item.TabStop = false;
            // 
            // PoliciesTitle
            // 
            this.PoliciesTitle.Image = ((System.Drawing.Image)(resources.GetObject("PoliciesTitle.Image")));
            this.PoliciesTitle.Location = new System.Drawing.Point(216, 112);
            this.PoliciesTitle.Name = "PoliciesTitle";
            this.PoliciesTitle.Size = new System.Drawing.Size(24, 24);
            this.PoliciesTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PoliciesTitle.TabIndex = 22;
            this.PoliciesTitle.TabStop = false;
            // 
            // Policy
            // 
            this.Policy.Image = ((System.Drawing.Image)(resources.GetObject("Policy.Image")));
            this.Policy.Location = new System.Drawing.Point(176, 296);
            this.Policy.Name = "Policy";
            this.Policy.Size = new System.Drawing.Size(16, 16);
            this.Policy.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Policy.TabIndex = 23;
            this.Policy.TabStop = false;
            // 
            // ClientsTitle
            // 
            this.ClientsTitle.Image = ((System.Drawing.Image)(resources.GetObject("ClientsTitle.Image")));
            this.ClientsTitle.Location = new System.Drawing.Point(368, 224);
            this.ClientsTitle.Name = "ClientsTitle";
            this.ClientsTitle.Size = new System.Drawing.Size(24, 24);
            this.ClientsTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ClientsTitle.TabIndex = 24;
            this.ClientsTitle.TabStop = false;
            // 
            // Client
            // 
            this.Client.Image = ((System.Drawing.Image)(resources.GetObject("Client.Image")));
            this.Client.Location = new System.Drawing.Point(304, 288);
            this.Client.Name = "Client";
            this.Client.Size = new System.Drawing.Size(16, 16);
            this.Client.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Client.TabIndex = 25;
            this.Client.TabStop = false;
            // 
            // mImageList
            // 
            this.mImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.mImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
            this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // DratavoIcons
            // 
            this.Controls.Add(this.Client);
            this.Controls.Add(this.ClientsTitle);
            this.Controls.Add(this.Policy);
            this.Controls.Add(this.PoliciesTitle);
            this.Controls.Add(this.Item);
            this.Controls.Add(this.RemoveSingle);
            this.Controls.Add(this.Application);
            this.Controls.Add(this.ApplicationBackupTitle);
            this.Controls.Add(this.StatusTitle);
            this.Controls.Add(this.ChangeAppliance);
            this.Controls.Add(this.OffsiteApplicationTitle);
            this.Controls.Add(this.OffsiteFolderTitle);
            this.Controls.Add(this.OffsiteDataTitle);
            this.Controls.Add(this.FileBackupTitle);
            this.Controls.Add(this.FolderTitle);
            this.Controls.Add(this.RestoredDeletedFolder);
            this.Controls.Add(this.RootFolderPolicyTitle);
            this.Controls.Add(this.RootFolderTitle);
            this.Controls.Add(this.SaveToLocation);
            this.Controls.Add(this.BackupOffsite);
            this.Controls.Add(this.RemoveFolder);
            this.Controls.Add(this.FolderShareTitle);
            this.Controls.Add(this.FolderShare);
            this.Controls.Add(this.Contact);
            this.Controls.Add(this.ContactsTitle);
            this.Controls.Add(this.Add);
            this.Controls.Add(this.RemoveMany);
            this.Controls.Add(this.FolderBackupTitle);
            this.Name = "DratavoIcons";
            this.Size = new System.Drawing.Size(536, 480);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
