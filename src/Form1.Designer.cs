namespace MongodbManagementStudio
{
    partial class Form1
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
            this.list = new System.Windows.Forms.TreeView();
            this.info = new System.Windows.Forms.TreeView();
            this.inforefresh = new System.Windows.Forms.Button();
            this.listrefresh = new System.Windows.Forms.Button();
            this.listExpand = new System.Windows.Forms.Button();
            this.listCollapse = new System.Windows.Forms.Button();
            this.infoExpand = new System.Windows.Forms.Button();
            this.infoCollapse = new System.Windows.Forms.Button();
            this.tablemenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.viewtop1records = new System.Windows.Forms.ToolStripMenuItem();
            this.viewtop10records = new System.Windows.Forms.ToolStripMenuItem();
            this.error = new System.Windows.Forms.ListBox();
            this.tablemenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // list
            // 
            this.list.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.list.Location = new System.Drawing.Point(12, 62);
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(400, 500);
            this.list.TabIndex = 0;
            this.list.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.list_AfterSelect);
            this.list.MouseDown += new System.Windows.Forms.MouseEventHandler(this.list_MouseDown);
            // 
            // info
            // 
            this.info.Location = new System.Drawing.Point(439, 62);
            this.info.Name = "info";
            this.info.Size = new System.Drawing.Size(400, 500);
            this.info.TabIndex = 1;
            // 
            // inforefresh
            // 
            this.inforefresh.Location = new System.Drawing.Point(449, 28);
            this.inforefresh.Name = "inforefresh";
            this.inforefresh.Size = new System.Drawing.Size(75, 23);
            this.inforefresh.TabIndex = 2;
            this.inforefresh.Text = "Refresh";
            this.inforefresh.UseVisualStyleBackColor = true;
            this.inforefresh.Click += new System.EventHandler(this.inforefresh_Click);
            // 
            // listrefresh
            // 
            this.listrefresh.Location = new System.Drawing.Point(22, 28);
            this.listrefresh.Name = "listrefresh";
            this.listrefresh.Size = new System.Drawing.Size(75, 23);
            this.listrefresh.TabIndex = 3;
            this.listrefresh.Text = "Refresh";
            this.listrefresh.UseVisualStyleBackColor = true;
            this.listrefresh.Click += new System.EventHandler(this.listrefresh_Click);
            // 
            // listExpand
            // 
            this.listExpand.Location = new System.Drawing.Point(122, 28);
            this.listExpand.Name = "listExpand";
            this.listExpand.Size = new System.Drawing.Size(75, 23);
            this.listExpand.TabIndex = 4;
            this.listExpand.Text = "Expand All";
            this.listExpand.UseVisualStyleBackColor = true;
            this.listExpand.Click += new System.EventHandler(this.listExpand_Click);
            // 
            // listCollapse
            // 
            this.listCollapse.Location = new System.Drawing.Point(222, 28);
            this.listCollapse.Name = "listCollapse";
            this.listCollapse.Size = new System.Drawing.Size(75, 23);
            this.listCollapse.TabIndex = 5;
            this.listCollapse.Text = "Collapse All";
            this.listCollapse.UseVisualStyleBackColor = true;
            this.listCollapse.Click += new System.EventHandler(this.listCollapse_Click);
            // 
            // infoExpand
            // 
            this.infoExpand.Location = new System.Drawing.Point(548, 28);
            this.infoExpand.Name = "infoExpand";
            this.infoExpand.Size = new System.Drawing.Size(75, 23);
            this.infoExpand.TabIndex = 6;
            this.infoExpand.Text = "Expand All";
            this.infoExpand.UseVisualStyleBackColor = true;
            this.infoExpand.Click += new System.EventHandler(this.infoExpand_Click);
            // 
            // infoCollapse
            // 
            this.infoCollapse.Location = new System.Drawing.Point(647, 28);
            this.infoCollapse.Name = "infoCollapse";
            this.infoCollapse.Size = new System.Drawing.Size(75, 23);
            this.infoCollapse.TabIndex = 7;
            this.infoCollapse.Text = "Collapse All";
            this.infoCollapse.UseVisualStyleBackColor = true;
            this.infoCollapse.Click += new System.EventHandler(this.infoCollapse_Click);
            // 
            // tablemenu
            // 
            this.tablemenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewtop1records,
            this.viewtop10records});
            this.tablemenu.Name = "tablemenu";
            this.tablemenu.Size = new System.Drawing.Size(203, 48);
            // 
            // viewtop1records
            // 
            this.viewtop1records.Name = "viewtop1records";
            this.viewtop1records.Size = new System.Drawing.Size(202, 22);
            this.viewtop1records.Text = "View lastest 1 record";
            this.viewtop1records.Click += new System.EventHandler(this.viewtop1records_Click);
            // 
            // viewtop10records
            // 
            this.viewtop10records.Name = "viewtop10records";
            this.viewtop10records.Size = new System.Drawing.Size(202, 22);
            this.viewtop10records.Text = "View lastest 10 record";
            this.viewtop10records.Click += new System.EventHandler(this.viewtop10records_Click);
            // 
            // error
            // 
            this.error.FormattingEnabled = true;
            this.error.ItemHeight = 12;
            this.error.Location = new System.Drawing.Point(13, 578);
            this.error.Name = "error";
            this.error.Size = new System.Drawing.Size(826, 88);
            this.error.TabIndex = 8;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(864, 677);
            this.Controls.Add(this.error);
            this.Controls.Add(this.infoCollapse);
            this.Controls.Add(this.infoExpand);
            this.Controls.Add(this.listCollapse);
            this.Controls.Add(this.listExpand);
            this.Controls.Add(this.listrefresh);
            this.Controls.Add(this.inforefresh);
            this.Controls.Add(this.info);
            this.Controls.Add(this.list);
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.tablemenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView list;
        private System.Windows.Forms.TreeView info;
        private System.Windows.Forms.Button inforefresh;
        private System.Windows.Forms.Button listrefresh;
        private System.Windows.Forms.Button listExpand;
        private System.Windows.Forms.Button listCollapse;
        private System.Windows.Forms.Button infoExpand;
        private System.Windows.Forms.Button infoCollapse;
        private System.Windows.Forms.ContextMenuStrip tablemenu;
        private System.Windows.Forms.ToolStripMenuItem viewtop1records;
        private System.Windows.Forms.ToolStripMenuItem viewtop10records;
        private System.Windows.Forms.ListBox error;
    }
}
