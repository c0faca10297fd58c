/*
 * Dialog showing the program credits and links. On load it appends the build string from resources
 * to the header; each link label opens its target through the shell, and clicking the read-only
 * thanks text moves focus to the Close button.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SABnzbdMonitor
{
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
        }

        private void AboutBox_Load(object sender, EventArgs e)
        {
            // Appended rather than assigned, so the designer's header text stays in front of the
            // build label.
            AboutHeader.Text += " (" + Properties.Resources.STR_BUILD + ")";
        }

        private void linkMonitorHome_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("http://www.monitorhome.example/sabnzbdmonitor/"); 
        }

        private void linkSABnzbdHome_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("http://www.sabnzbd.org/"); 
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("mailto:sabnzbdmonitor@monitorhome.example"); 
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void textBox1_MouseDown(object sender, MouseEventArgs e)
        {
            button_OK.Focus();
        }
    }
}
