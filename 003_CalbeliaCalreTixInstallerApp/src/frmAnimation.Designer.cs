namespace Calbelia.CalreTix.InstallerApp
{
    partial class frmAnimation
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing)
            {
                // The fonts' memory is freed only together with the collection that reads it.
                pfc.Dispose();
                foreach (System.IntPtr ptrFont in m_fontMemory)
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptrFont);
                m_fontMemory.Clear();
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAnimation));
            this.pnlEula = new System.Windows.Forms.Panel();
            this.lblInstall = new System.Windows.Forms.Label();
            this.lblCancel = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.llblEulaMessage = new System.Windows.Forms.LinkLabel();
            this.btnInstall = new System.Windows.Forms.Button();
            this.lblWelcomeTitle = new System.Windows.Forms.Label();
            this.pctGarlanix = new System.Windows.Forms.PictureBox();
            this.tmrNoMoreTopmost = new System.Windows.Forms.Timer(this.components);
            this.ctrlAnimation = new AnimationControl();
            this.pnlEula.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctGarlanix)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlEula
            // 
            resources.ApplyResources(this.pnlEula, "pnlEula");
            this.pnlEula.Controls.Add(this.lblInstall);
            this.pnlEula.Controls.Add(this.lblCancel);
            this.pnlEula.Controls.Add(this.btnCancel);
            this.pnlEula.Controls.Add(this.llblEulaMessage);
            this.pnlEula.Controls.Add(this.btnInstall);
            this.pnlEula.Controls.Add(this.lblWelcomeTitle);
            this.pnlEula.Name = "pnlEula";
            // 
            // lblInstall
            // 
            resources.ApplyResources(this.lblInstall, "lblInstall");
            this.lblInstall.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(253)))), ((int)(((byte)(0)))));
            this.lblInstall.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblInstall.ForeColor = System.Drawing.Color.Black;
            this.lblInstall.Name = "lblInstall";
            this.lblInstall.Click += new System.EventHandler(this.btnInstall_Click);
            // 
            // lblCancel
            // 
            resources.ApplyResources(this.lblCancel, "lblCancel");
            this.lblCancel.BackColor = System.Drawing.Color.Black;
            this.lblCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblCancel.ForeColor = System.Drawing.Color.White;
            this.lblCancel.Name = "lblCancel";
            this.lblCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.Black;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseCompatibleTextRendering = true;
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // llblEulaMessage
            // 
            this.llblEulaMessage.ActiveLinkColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.llblEulaMessage, "llblEulaMessage");
            this.llblEulaMessage.Name = "llblEulaMessage";
            this.llblEulaMessage.TabStop = true;
            this.llblEulaMessage.UseCompatibleTextRendering = true;
            this.llblEulaMessage.UseMnemonic = false;
            this.llblEulaMessage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblEulaMessage_LinkClicked);
            // 
            // btnInstall
            // 
            this.btnInstall.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(253)))), ((int)(((byte)(0)))));
            this.btnInstall.FlatAppearance.BorderSize = 0;
            this.btnInstall.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(253)))), ((int)(((byte)(0)))));
            this.btnInstall.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(253)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.btnInstall, "btnInstall");
            this.btnInstall.ForeColor = System.Drawing.Color.Black;
            this.btnInstall.Name = "btnInstall";
            this.btnInstall.UseCompatibleTextRendering = true;
            this.btnInstall.UseVisualStyleBackColor = false;
            this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
            // 
            // lblWelcomeTitle
            // 
            resources.ApplyResources(this.lblWelcomeTitle, "lblWelcomeTitle");
            this.lblWelcomeTitle.Name = "lblWelcomeTitle";
            this.lblWelcomeTitle.UseCompatibleTextRendering = true;
            this.lblWelcomeTitle.UseMnemonic = false;
            // 
            // pctGarlanix
            // 
            resources.ApplyResources(this.pctGarlanix, "pctGarlanix");
            this.pctGarlanix.BackColor = System.Drawing.Color.Transparent;
            this.pctGarlanix.Image = global::Calbelia.CalreTix.InstallerApp.Properties.Resources.fill_1;
            this.pctGarlanix.InitialImage = global::Calbelia.CalreTix.InstallerApp.Properties.Resources.fill_1;
            this.pctGarlanix.Name = "pctGarlanix";
            this.pctGarlanix.TabStop = false;
            // 
            // tmrNoMoreTopmost
            // 
            this.tmrNoMoreTopmost.Interval = 400;
            this.tmrNoMoreTopmost.Tick += new System.EventHandler(this.tmrNoMoreTopmost_Tick);
            // 
            // ctrlAnimation
            // 
            resources.ApplyResources(this.ctrlAnimation, "ctrlAnimation");
            this.ctrlAnimation.BackColor = System.Drawing.Color.Transparent;
            this.ctrlAnimation.Name = "ctrlAnimation";
            // 
            // frmAnimation
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(197)))), ((int)(((byte)(200)))));
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pctGarlanix);
            this.Controls.Add(this.pnlEula);
            this.Controls.Add(this.ctrlAnimation);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAnimation";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmAnimation_Load);
            this.Shown += new System.EventHandler(this.frmAnimation_Shown);
            this.pnlEula.ResumeLayout(false);
            this.pnlEula.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctGarlanix)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private AnimationControl ctrlAnimation;
        private System.Windows.Forms.Panel pnlEula;
        private System.Windows.Forms.Button btnInstall;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.PictureBox pctGarlanix;
        private System.Windows.Forms.LinkLabel llblEulaMessage;
        private System.Windows.Forms.Label lblWelcomeTitle;
        private System.Windows.Forms.Timer tmrNoMoreTopmost;
        private System.Windows.Forms.Label lblCancel;
        private System.Windows.Forms.Label lblInstall;
    }
}
