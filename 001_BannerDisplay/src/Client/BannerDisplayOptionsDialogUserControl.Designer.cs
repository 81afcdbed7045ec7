namespace BannerDisplay.Client
{
    partial class BannerDisplayOptionsDialogUserControl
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
            this.lblScrollRefreshInterval = new System.Windows.Forms.Label();
            this.numScrollRefreshInterval = new System.Windows.Forms.NumericUpDown();
            this.lblScrollRefreshIntervalDefault = new System.Windows.Forms.Label();
            this.lblMessageSwitchInterval = new System.Windows.Forms.Label();
            this.numMessageSwitchInterval = new System.Windows.Forms.NumericUpDown();
            this.lblMessageSwitchIntervalDefault = new System.Windows.Forms.Label();
            this.btnReset = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numScrollRefreshInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMessageSwitchInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // lblScrollRefreshInterval
            // 
            this.lblScrollRefreshInterval.AutoSize = true;
            this.lblScrollRefreshInterval.Location = new System.Drawing.Point(6, 12);
            this.lblScrollRefreshInterval.Name = "lblScrollRefreshInterval";
            this.lblScrollRefreshInterval.Text = "فترة تحديث التمرير (ملي ثانية)";
            // 
            // numScrollRefreshInterval
            // 
            this.numScrollRefreshInterval.Location = new System.Drawing.Point(220, 10);
            this.numScrollRefreshInterval.Maximum = new decimal(new int[] {600000, 0, 0, 0});
            this.numScrollRefreshInterval.Name = "numScrollRefreshInterval";
            this.numScrollRefreshInterval.ValueChanged += new System.EventHandler(this.numInterval_ValueChanged);
            this.numScrollRefreshInterval.Size = new System.Drawing.Size(90, 22);
            this.numScrollRefreshInterval.TabIndex = 0;
            // 
            // lblScrollRefreshIntervalDefault
            // 
            this.lblScrollRefreshIntervalDefault.AutoSize = true;
            this.lblScrollRefreshIntervalDefault.Location = new System.Drawing.Point(320, 12);
            this.lblScrollRefreshIntervalDefault.Name = "lblScrollRefreshIntervalDefault";
            // 
            // lblMessageSwitchInterval
            // 
            this.lblMessageSwitchInterval.AutoSize = true;
            this.lblMessageSwitchInterval.Location = new System.Drawing.Point(6, 44);
            this.lblMessageSwitchInterval.Name = "lblMessageSwitchInterval";
            this.lblMessageSwitchInterval.Text = "فترة تبديل الرسائل (ملي ثانية)";
            // 
            // numMessageSwitchInterval
            // 
            this.numMessageSwitchInterval.Location = new System.Drawing.Point(220, 42);
            this.numMessageSwitchInterval.Maximum = new decimal(new int[] {600000, 0, 0, 0});
            this.numMessageSwitchInterval.Name = "numMessageSwitchInterval";
            this.numMessageSwitchInterval.ValueChanged += new System.EventHandler(this.numInterval_ValueChanged);
            this.numMessageSwitchInterval.Size = new System.Drawing.Size(90, 22);
            this.numMessageSwitchInterval.TabIndex = 1;
            // 
            // lblMessageSwitchIntervalDefault
            // 
            this.lblMessageSwitchIntervalDefault.AutoSize = true;
            this.lblMessageSwitchIntervalDefault.Location = new System.Drawing.Point(320, 44);
            this.lblMessageSwitchIntervalDefault.Name = "lblMessageSwitchIntervalDefault";
            // 
            // btnReset
            // 
            this.btnReset.AutoSize = true;
            this.btnReset.Location = new System.Drawing.Point(6, 76);
            this.btnReset.Name = "btnReset";
            this.btnReset.TabIndex = 2;
            this.btnReset.Text = "استعادة القيم الافتراضية";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // BannerDisplayOptionsDialogUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.lblScrollRefreshInterval);
            this.Controls.Add(this.numScrollRefreshInterval);
            this.Controls.Add(this.lblScrollRefreshIntervalDefault);
            this.Controls.Add(this.lblMessageSwitchInterval);
            this.Controls.Add(this.numMessageSwitchInterval);
            this.Controls.Add(this.lblMessageSwitchIntervalDefault);
            this.Controls.Add(this.btnReset);
            this.Font = new System.Drawing.Font("Arial", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Name = "BannerDisplayOptionsDialogUserControl";
            this.Size = new System.Drawing.Size(440, 112);
            ((System.ComponentModel.ISupportInitialize)(this.numScrollRefreshInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMessageSwitchInterval)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblScrollRefreshInterval;
        private System.Windows.Forms.NumericUpDown numScrollRefreshInterval;
        private System.Windows.Forms.Label lblScrollRefreshIntervalDefault;
        private System.Windows.Forms.Label lblMessageSwitchInterval;
        private System.Windows.Forms.NumericUpDown numMessageSwitchInterval;
        private System.Windows.Forms.Label lblMessageSwitchIntervalDefault;
        private System.Windows.Forms.Button btnReset;
    }
}
