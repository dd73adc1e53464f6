namespace Calbelia.CalreTix.InstallerApp
{
    partial class AnimationControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnimationControl));
            this.lblCounter = new System.Windows.Forms.Label();
            this.tmrProgress = new System.Windows.Forms.Timer(this.components);
            this.tmrFade = new System.Windows.Forms.Timer(this.components);
            this.lblPercent = new System.Windows.Forms.Label();
            this.lblInstalling = new System.Windows.Forms.Label();
            this.lblMessage = new System.Windows.Forms.Label();
            this.pctGarlanix = new System.Windows.Forms.PictureBox();
            this.tmrShrink = new System.Windows.Forms.Timer(this.components);
            this.pctCheck = new System.Windows.Forms.PictureBox();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pctGarlanix)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctCheck)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCounter
            // 
            resources.ApplyResources(this.lblCounter, "lblCounter");
            this.lblCounter.BackColor = System.Drawing.Color.Transparent;
            this.lblCounter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblCounter.Name = "lblCounter";
            this.lblCounter.UseCompatibleTextRendering = true;
            this.lblCounter.UseMnemonic = false;
            // 
            // tmrProgress
            // 
            this.tmrProgress.Tick += new System.EventHandler(this.tmrProgress_Tick);
            // 
            // tmrFade
            // 
            this.tmrFade.Tick += new System.EventHandler(this.tmrFade_Tick);
            // 
            // lblPercent
            // 
            resources.ApplyResources(this.lblPercent, "lblPercent");
            this.lblPercent.BackColor = System.Drawing.Color.Transparent;
            this.lblPercent.Name = "lblPercent";
            this.lblPercent.UseCompatibleTextRendering = true;
            // 
            // lblInstalling
            // 
            this.lblInstalling.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblInstalling, "lblInstalling");
            this.lblInstalling.Name = "lblInstalling";
            this.lblInstalling.UseCompatibleTextRendering = true;
            // 
            // lblMessage
            // 
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.UseCompatibleTextRendering = true;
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
            // tmrShrink
            // 
            this.tmrShrink.Tick += new System.EventHandler(this.tmrShrink_Tick);
            // 
            // pctCheck
            // 
            this.pctCheck.Image = global::Calbelia.CalreTix.InstallerApp.Properties.Resources.group;
            this.pctCheck.InitialImage = global::Calbelia.CalreTix.InstallerApp.Properties.Resources.group;
            resources.ApplyResources(this.pctCheck, "pctCheck");
            this.pctCheck.Name = "pctCheck";
            this.pctCheck.TabStop = false;
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.BackColor = System.Drawing.Color.FromArgb(220, 253, 0);
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(220, 253, 0);
            this.btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(220, 253, 0);
            this.btnClose.ForeColor = System.Drawing.Color.Black;
            this.btnClose.Name = "btnClose";
            this.btnClose.UseCompatibleTextRendering = true;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // AnimationControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.FromArgb(195, 197, 200);
            this.Controls.Add(this.lblCounter);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.pctCheck);
            this.Controls.Add(this.pctGarlanix);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblInstalling);
            this.Controls.Add(this.lblPercent);
            this.Name = "AnimationControl";
            this.Load += new System.EventHandler(this.AnimationControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pctGarlanix)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctCheck)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblCounter;
        private System.Windows.Forms.Timer tmrProgress;
        private System.Windows.Forms.Timer tmrFade;
        private System.Windows.Forms.Label lblPercent;
        private System.Windows.Forms.Label lblInstalling;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.PictureBox pctGarlanix;
        private System.Windows.Forms.Timer tmrShrink;
        private System.Windows.Forms.PictureBox pctCheck;
        private System.Windows.Forms.Button btnClose;
    }
}
