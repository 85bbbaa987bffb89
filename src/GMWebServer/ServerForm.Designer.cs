namespace GMWebServer
{
    partial class ServerForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool _disposing)
        {
            if (_disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(_disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.PortLabel = new System.Windows.Forms.Label();
            this.PortTextBox = new System.Windows.Forms.TextBox();
            this.CIDRLabel = new System.Windows.Forms.Label();
            this.CIDRTextBox = new System.Windows.Forms.TextBox();
            this.WebRootLabel = new System.Windows.Forms.Label();
            this.WebRootTextBox = new System.Windows.Forms.TextBox();
            this.LogWindow = new System.Windows.Forms.DataGridView();
            this.IPColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ProgressColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LogTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.LogWindow)).BeginInit();
            this.SuspendLayout();
            //
            // PortLabel
            //
            this.PortLabel.AutoSize = true;
            this.PortLabel.Location = new System.Drawing.Point(12, 15);
            this.PortLabel.Name = "PortLabel";
            this.PortLabel.Text = "Port";
            //
            // PortTextBox
            //
            this.PortTextBox.Location = new System.Drawing.Point(90, 12);
            this.PortTextBox.Name = "PortTextBox";
            this.PortTextBox.ReadOnly = true;
            this.PortTextBox.Size = new System.Drawing.Size(80, 20);
            //
            // CIDRLabel
            //
            this.CIDRLabel.AutoSize = true;
            this.CIDRLabel.Location = new System.Drawing.Point(12, 41);
            this.CIDRLabel.Name = "CIDRLabel";
            this.CIDRLabel.Text = "Allowed IPs";
            //
            // CIDRTextBox
            //
            this.CIDRTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.CIDRTextBox.Location = new System.Drawing.Point(90, 38);
            this.CIDRTextBox.Name = "CIDRTextBox";
            this.CIDRTextBox.ReadOnly = true;
            this.CIDRTextBox.Size = new System.Drawing.Size(482, 20);
            //
            // WebRootLabel
            //
            this.WebRootLabel.AutoSize = true;
            this.WebRootLabel.Location = new System.Drawing.Point(12, 67);
            this.WebRootLabel.Name = "WebRootLabel";
            this.WebRootLabel.Text = "Web root";
            //
            // WebRootTextBox
            //
            this.WebRootTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.WebRootTextBox.Location = new System.Drawing.Point(90, 64);
            this.WebRootTextBox.Name = "WebRootTextBox";
            this.WebRootTextBox.ReadOnly = true;
            this.WebRootTextBox.Size = new System.Drawing.Size(482, 20);
            //
            // LogWindow
            //
            this.LogWindow.AllowUserToAddRows = false;
            this.LogWindow.AllowUserToDeleteRows = false;
            this.LogWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.LogWindow.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IPColumn,
            this.FileColumn,
            this.ProgressColumn});
            this.LogWindow.Location = new System.Drawing.Point(12, 94);
            this.LogWindow.Name = "LogWindow";
            this.LogWindow.ReadOnly = true;
            this.LogWindow.Size = new System.Drawing.Size(560, 256);
            //
            // IPColumn
            //
            this.IPColumn.HeaderText = "IP";
            this.IPColumn.Name = "IPColumn";
            this.IPColumn.Width = 120;
            //
            // FileColumn
            //
            this.FileColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.FileColumn.HeaderText = "File";
            this.FileColumn.Name = "FileColumn";
            //
            // ProgressColumn
            //
            this.ProgressColumn.HeaderText = "Progress";
            this.ProgressColumn.Name = "ProgressColumn";
            this.ProgressColumn.Width = 80;
            //
            // LogTimer
            //
            this.LogTimer.Enabled = true;
            this.LogTimer.Interval = 100;
            this.LogTimer.Tick += new System.EventHandler(this.LogTimer_Tick);
            //
            // ServerForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.PortLabel);
            this.Controls.Add(this.PortTextBox);
            this.Controls.Add(this.CIDRLabel);
            this.Controls.Add(this.CIDRTextBox);
            this.Controls.Add(this.WebRootLabel);
            this.Controls.Add(this.WebRootTextBox);
            this.Controls.Add(this.LogWindow);
            this.Name = "ServerForm";
            this.Text = "Web Server";
            this.Shown += new System.EventHandler(this.ServerForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.LogWindow)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label PortLabel;
        public System.Windows.Forms.TextBox PortTextBox;
        private System.Windows.Forms.Label CIDRLabel;
        private System.Windows.Forms.TextBox CIDRTextBox;
        private System.Windows.Forms.Label WebRootLabel;
        private System.Windows.Forms.TextBox WebRootTextBox;
        public System.Windows.Forms.DataGridView LogWindow;
        private System.Windows.Forms.DataGridViewTextBoxColumn IPColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ProgressColumn;
        private System.Windows.Forms.Timer LogTimer;
    }
}
