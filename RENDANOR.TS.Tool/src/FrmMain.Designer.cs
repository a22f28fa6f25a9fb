namespace RENDANOR {

	partial class FrmMain {

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
			this.buttonSetLttConfig = new System.Windows.Forms.Button();
			this.buttonRemoveLttConfig = new System.Windows.Forms.Button();
			this.buttonSetLttSearchPath = new System.Windows.Forms.Button();
			this.buttonRemoveLttSearchPath = new System.Windows.Forms.Button();
			this.buttonRemoveLttStepTypes = new System.Windows.Forms.Button();
			this.buttonSetLttStepTypes = new System.Windows.Forms.Button();
			this.txtOutput = new System.Windows.Forms.TextBox();
			this.buttonLoad = new System.Windows.Forms.Button();
			this.buttonUnload = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonSetLttConfig
			// 
			this.buttonSetLttConfig.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
			this.buttonSetLttConfig.FlatAppearance.BorderSize = 2;
			this.buttonSetLttConfig.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSetLttConfig.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonSetLttConfig.ForeColor = System.Drawing.Color.YellowGreen;
			this.buttonSetLttConfig.Location = new System.Drawing.Point(12, 12);
			this.buttonSetLttConfig.Name = "buttonSetLttConfig";
			this.buttonSetLttConfig.Size = new System.Drawing.Size(100, 40);
			this.buttonSetLttConfig.TabIndex = 0;
			this.buttonSetLttConfig.Text = "Apply LTT config";
			this.buttonSetLttConfig.UseVisualStyleBackColor = false;
			this.buttonSetLttConfig.Click += new System.EventHandler(this.buttonSetLttConfig_Click);
			// 
			// buttonRemoveLttConfig
			// 
			this.buttonRemoveLttConfig.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
			this.buttonRemoveLttConfig.FlatAppearance.BorderSize = 2;
			this.buttonRemoveLttConfig.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRemoveLttConfig.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonRemoveLttConfig.ForeColor = System.Drawing.Color.YellowGreen;
			this.buttonRemoveLttConfig.Location = new System.Drawing.Point(12, 58);
			this.buttonRemoveLttConfig.Name = "buttonRemoveLttConfig";
			this.buttonRemoveLttConfig.Size = new System.Drawing.Size(100, 40);
			this.buttonRemoveLttConfig.TabIndex = 1;
			this.buttonRemoveLttConfig.Text = "Remove LTT config";
			this.buttonRemoveLttConfig.UseVisualStyleBackColor = false;
			this.buttonRemoveLttConfig.Click += new System.EventHandler(this.buttonRemoveLttConfig_Click);
			// 
			// buttonSetLttSearchPath
			// 
			this.buttonSetLttSearchPath.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSetLttSearchPath.ForeColor = System.Drawing.Color.LightGray;
			this.buttonSetLttSearchPath.Location = new System.Drawing.Point(12, 172);
			this.buttonSetLttSearchPath.Name = "buttonSetLttSearchPath";
			this.buttonSetLttSearchPath.Size = new System.Drawing.Size(100, 40);
			this.buttonSetLttSearchPath.TabIndex = 2;
			this.buttonSetLttSearchPath.Text = "Set LTT search path";
			this.buttonSetLttSearchPath.UseVisualStyleBackColor = true;
			this.buttonSetLttSearchPath.Click += new System.EventHandler(this.buttonSetLttSearchPath_Click);
			// 
			// buttonRemoveLttSearchPath
			// 
			this.buttonRemoveLttSearchPath.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRemoveLttSearchPath.ForeColor = System.Drawing.Color.LightGray;
			this.buttonRemoveLttSearchPath.Location = new System.Drawing.Point(12, 264);
			this.buttonRemoveLttSearchPath.Name = "buttonRemoveLttSearchPath";
			this.buttonRemoveLttSearchPath.Size = new System.Drawing.Size(100, 40);
			this.buttonRemoveLttSearchPath.TabIndex = 4;
			this.buttonRemoveLttSearchPath.Text = "Remove LTT search path";
			this.buttonRemoveLttSearchPath.UseVisualStyleBackColor = true;
			this.buttonRemoveLttSearchPath.Click += new System.EventHandler(this.buttonRemoveLttSearchPath_Click);
			// 
			// buttonRemoveLttStepTypes
			// 
			this.buttonRemoveLttStepTypes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRemoveLttStepTypes.ForeColor = System.Drawing.Color.LightGray;
			this.buttonRemoveLttStepTypes.Location = new System.Drawing.Point(12, 310);
			this.buttonRemoveLttStepTypes.Name = "buttonRemoveLttStepTypes";
			this.buttonRemoveLttStepTypes.Size = new System.Drawing.Size(100, 40);
			this.buttonRemoveLttStepTypes.TabIndex = 5;
			this.buttonRemoveLttStepTypes.Text = "Remove LTT Step Types";
			this.buttonRemoveLttStepTypes.UseVisualStyleBackColor = true;
			this.buttonRemoveLttStepTypes.Click += new System.EventHandler(this.buttonRemoveLttStepTypes_Click);
			// 
			// buttonSetLttStepTypes
			// 
			this.buttonSetLttStepTypes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSetLttStepTypes.ForeColor = System.Drawing.Color.LightGray;
			this.buttonSetLttStepTypes.Location = new System.Drawing.Point(12, 218);
			this.buttonSetLttStepTypes.Name = "buttonSetLttStepTypes";
			this.buttonSetLttStepTypes.Size = new System.Drawing.Size(100, 40);
			this.buttonSetLttStepTypes.TabIndex = 3;
			this.buttonSetLttStepTypes.Text = "Set LTT Step Types";
			this.buttonSetLttStepTypes.UseVisualStyleBackColor = true;
			this.buttonSetLttStepTypes.Click += new System.EventHandler(this.buttonSetLttStepTypes_Click);
			// 
			// txtOutput
			// 
			this.txtOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtOutput.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtOutput.Location = new System.Drawing.Point(118, 12);
			this.txtOutput.Multiline = true;
			this.txtOutput.Name = "txtOutput";
			this.txtOutput.ReadOnly = true;
			this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtOutput.Size = new System.Drawing.Size(462, 338);
			this.txtOutput.TabIndex = 100;
			this.txtOutput.WordWrap = false;
			// 
			// buttonLoad
			// 
			this.buttonLoad.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
			this.buttonLoad.FlatAppearance.BorderSize = 2;
			this.buttonLoad.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonLoad.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonLoad.ForeColor = System.Drawing.Color.YellowGreen;
			this.buttonLoad.Location = new System.Drawing.Point(12, 104);
			this.buttonLoad.Name = "buttonLoad";
			this.buttonLoad.Size = new System.Drawing.Size(100, 25);
			this.buttonLoad.TabIndex = 101;
			this.buttonLoad.Text = "Load";
			this.buttonLoad.UseVisualStyleBackColor = false;
			this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
			// 
			// buttonUnload
			// 
			this.buttonUnload.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
			this.buttonUnload.FlatAppearance.BorderSize = 2;
			this.buttonUnload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonUnload.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonUnload.ForeColor = System.Drawing.Color.YellowGreen;
			this.buttonUnload.Location = new System.Drawing.Point(12, 135);
			this.buttonUnload.Name = "buttonUnload";
			this.buttonUnload.Size = new System.Drawing.Size(100, 25);
			this.buttonUnload.TabIndex = 102;
			this.buttonUnload.Text = "Unload";
			this.buttonUnload.UseVisualStyleBackColor = false;
			this.buttonUnload.Click += new System.EventHandler(this.buttonUnload_Click);
			// 
			// FrmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(43)))), ((int)(((byte)(43)))));
			this.ClientSize = new System.Drawing.Size(592, 370);
			this.Controls.Add(this.buttonUnload);
			this.Controls.Add(this.buttonLoad);
			this.Controls.Add(this.txtOutput);
			this.Controls.Add(this.buttonRemoveLttConfig);
			this.Controls.Add(this.buttonSetLttConfig);
			this.Controls.Add(this.buttonSetLttSearchPath);
			this.Controls.Add(this.buttonRemoveLttSearchPath);
			this.Controls.Add(this.buttonSetLttStepTypes);
			this.Controls.Add(this.buttonRemoveLttStepTypes);
			this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FrmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "RENDANOR TestStand Tool";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button buttonSetLttConfig;
		private System.Windows.Forms.Button buttonRemoveLttConfig;
		private System.Windows.Forms.Button buttonSetLttSearchPath;
		private System.Windows.Forms.Button buttonRemoveLttSearchPath;
		private System.Windows.Forms.Button buttonSetLttStepTypes;
		private System.Windows.Forms.Button buttonRemoveLttStepTypes;
		private System.Windows.Forms.TextBox txtOutput;
		private System.Windows.Forms.Button buttonLoad;
		private System.Windows.Forms.Button buttonUnload;
	}
}
