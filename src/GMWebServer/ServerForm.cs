/*
 * Window that shows the server's settings and request log. SetCIDRText and SetWebRoot only fill
 * read-only boxes, while the 100 ms LogTimer turns queued log work into grid rows.
 */
using System;
using System.Windows.Forms;

namespace GMWebServer
{
    public partial class ServerForm : Form
    {
        public ServerForm()
        {
            InitializeComponent();
        }

        public void SetCIDRText(string _cidr)
        {
            CIDRTextBox.Text = _cidr;
        }

        public void SetWebRoot(string _root)
        {
            WebRootTextBox.Text = _root;
        }

        private void ServerForm_Shown(object _sender, EventArgs _e)
        {
            // Mono drops a WindowState set before the window is on screen.
            if (!Program.DontMinimise)
            {
                BeginInvoke(new MethodInvoker(() => WindowState = FormWindowState.Minimized));
            }
        }

        private void LogTimer_Tick(object _sender, EventArgs _e)
        {
            // Windows Forms timer ticks run on the UI thread, so the rows ProcessList writes reach
            // LogWindow from the thread that owns it.
            Program.MessageManager.ProcessList();
        }
    }
}
