namespace SABnzbdMonitor
{
    partial class AboutBox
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            this.picture_logo = new System.Windows.Forms.PictureBox();
            this.linkMonitorHome = new System.Windows.Forms.LinkLabel();
            this.linkSABnzbdHome = new System.Windows.Forms.LinkLabel();
            this.button_OK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.AboutHeader = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.picture_logo)).BeginInit();
            this.SuspendLayout();
            // 
            // picture_logo
            // 
            this.picture_logo.BackColor = System.Drawing.Color.White;
            this.picture_logo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picture_logo.Image = ((System.Drawing.Image)(resources.GetObject("picture_logo.Image")));
            this.picture_logo.Location = new System.Drawing.Point(3, 3);
            this.picture_logo.Name = "picture_logo";
            this.picture_logo.Size = new System.Drawing.Size(200, 208);
            this.picture_logo.TabIndex = 0;
            this.picture_logo.TabStop = false;
            // 
            // linkMonitorHome
            // 
            this.linkMonitorHome.AutoSize = true;
            this.linkMonitorHome.Location = new System.Drawing.Point(322, 41);
            this.linkMonitorHome.Name = "linkMonitorHome";
            this.linkMonitorHome.Size = new System.Drawing.Size(201, 13);
            this.linkMonitorHome.TabIndex = 2;
            this.linkMonitorHome.TabStop = true;
            this.linkMonitorHome.Text = "http://www.monitorhome.example/sabnzbdmonitor/";
            this.linkMonitorHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMonitorHome_LinkClicked);
            // 
            // linkSABnzbdHome
            // 
            this.linkSABnzbdHome.AutoSize = true;
            this.linkSABnzbdHome.Location = new System.Drawing.Point(322, 59);
            this.linkSABnzbdHome.Name = "linkSABnzbdHome";
            this.linkSABnzbdHome.Size = new System.Drawing.Size(128, 13);
            this.linkSABnzbdHome.TabIndex = 3;
            this.linkSABnzbdHome.TabStop = true;
            this.linkSABnzbdHome.Text = "http://www.sabnzbd.org/";
            this.linkSABnzbdHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSABnzbdHome_LinkClicked);
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_OK.Location = new System.Drawing.Point(446, 188);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(88, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "Close";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(209, 41);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Homepage:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(209, 59);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(104, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "SABnzbd homepage";
            // 
            // AboutHeader
            // 
            this.AboutHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AboutHeader.Location = new System.Drawing.Point(209, 3);
            this.AboutHeader.Name = "AboutHeader";
            this.AboutHeader.Size = new System.Drawing.Size(317, 15);
            this.AboutHeader.TabIndex = 6;
            this.AboutHeader.Text = "SABnzbd Monitor";
            this.AboutHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(209, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(317, 15);
            this.label3.TabIndex = 7;
            this.label3.Text = "(C) 2008-2009, Jane Developer";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox1.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.textBox1.Location = new System.Drawing.Point(209, 97);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(325, 86);
            this.textBox1.TabIndex = 8;
            this.textBox1.Text = "Thanks to my primary testers:\r\n\r\nTesterOne\r\nTesterTwo\r\nTesterThree\r\n\r\nFor providing good ideas and solid bug-reports";
            this.textBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textBox1_MouseDown);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(209, 77);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(44, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Contact";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(322, 77);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(144, 13);
            this.linkLabel1.TabIndex = 9;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "sabnzbdmonitor@monitorhome.example";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // AboutBox
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_OK;
            this.ClientSize = new System.Drawing.Size(538, 214);
            this.ControlBox = false;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.AboutHeader);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.linkSABnzbdHome);
            this.Controls.Add(this.linkMonitorHome);
            this.Controls.Add(this.picture_logo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AboutBox";
            this.Text = "About: SABnzbd Monitor";
            this.Load += new System.EventHandler(this.AboutBox_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picture_logo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox picture_logo;
        private System.Windows.Forms.LinkLabel linkMonitorHome;
        private System.Windows.Forms.LinkLabel linkSABnzbdHome;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label AboutHeader;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.LinkLabel linkLabel1;
    }
}
