namespace RENDANOR {

	partial class FrmTsPostInstallation {

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTsPostInstallation));
			this.progBar = new System.Windows.Forms.ProgressBar();
			this.labelStatus = new System.Windows.Forms.Label();
			this.labelHeader = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// progBar
			// 
			this.progBar.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.progBar.Location = new System.Drawing.Point(12, 42);
			this.progBar.MarqueeAnimationSpeed = 30;
			this.progBar.Name = "progBar";
			this.progBar.Size = new System.Drawing.Size(485, 23);
			this.progBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progBar.TabIndex = 0;
			// 
			// labelStatus
			// 
			this.labelStatus.ForeColor = System.Drawing.Color.LightCoral;
			this.labelStatus.Location = new System.Drawing.Point(12, 68);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(485, 13);
			this.labelStatus.TabIndex = 1;
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelHeader
			// 
			this.labelHeader.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelHeader.ForeColor = System.Drawing.Color.LightCoral;
			this.labelHeader.Location = new System.Drawing.Point(12, 9);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(494, 30);
			this.labelHeader.TabIndex = 2;
			this.labelHeader.Text = "TestStand Post Installation";
			this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(16, 85);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(481, 287);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			// 
			// FrmTsPostInstallation
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
			this.ClientSize = new System.Drawing.Size(518, 396);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.labelHeader);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.progBar);
			this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(10, 10);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmTsPostInstallation";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ProgressBar progBar;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Label labelHeader;
		private System.Windows.Forms.PictureBox pictureBox1;
	}
}
