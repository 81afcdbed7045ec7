namespace BannerDisplay.Client
{
    using System.Windows.Forms;

    partial class BannerDisplayViewItemUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Managed disposing, i.e. Close surely has been called.</param>
        /// <remarks>There is no guarantee that Dispose() is called from VideoOS.Platform.Client.Util after Close() has been called.</remarks>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BannerDisplayViewItemUserControl));
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelMain = new System.Windows.Forms.Panel();
            this.tmrMove = new System.Windows.Forms.Timer(this.components);
            this.tmrAddcnt = new System.Windows.Forms.Timer(this.components);
            this.tmrSwitch = new Timer(this.components);
            
            this.SuspendLayout();
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            
            // 
            // this.panelMain
            // 
            this.panelMain.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            this.panelMain.SizeChanged += new System.EventHandler(this.panelMain_SizeChanged);
            this.panelMain.MouseClick += ViewItemUserControlMouseClick;
            this.panelMain.MouseDoubleClick += ViewItemUserControlMouseDoubleClick;
            // 
            // tmrMove
            // 
            this.tmrMove.Enabled = true;
            this.tmrMove.Tick += new System.EventHandler(this.tmrMove_Tick);
            // 
            // tmrAddcnt
            // 
            this.tmrAddcnt.Enabled = true;
            this.tmrAddcnt.Interval = 1000;
            this.tmrAddcnt.Tick += new System.EventHandler(this.tmrAddcnt_Tick);
            // 
            //tmrSwitch
            //
            this.tmrSwitch.Interval = 200;
            this.tmrSwitch.Tick += new System.EventHandler(this.tmrSwitch_Tick);


            // 
            // ViewItemUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.DarkKhaki;

            this.Controls.Add(this.panelMain);

            resources.ApplyResources(this, "$this");
            this.Name = "BannerDisplayViewItemUserControl";
            this.MouseClick += ViewItemUserControlMouseClick;
            this.MouseDoubleClick += ViewItemUserControlMouseDoubleClick;
            this.ResumeLayout(false);
        }


        #endregion

        internal System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Timer tmrMove;
        private System.Windows.Forms.Timer tmrAddcnt;
        private System.Windows.Forms.Timer tmrSwitch;
    }
}
