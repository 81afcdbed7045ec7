/*
 * Window for the dialog mode. It starts the service when it loads, shows whether the service is
 * running and on which prefix, and stops the service while closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Mobile.Server.Utilities;

namespace MobileServerHost
{
    /// <summary>
    /// The dialog mode's window: runs the service while it is open.
    /// </summary>
    public class MainForm : Form
    {
        private readonly MainService<Worker> _service;
        private readonly Label _status = new Label {Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter};

        public MainForm(MainService<Worker> service)
        {
            _service = service;
            Text = HostProgram.ServiceName;
            ClientSize = new Size(420, 80);
            Controls.Add(_status);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs on the UI thread during load. Running is read right after it, so the label
            // shows the state at that moment only.
            _service.StartService();
            _status.Text = _service.Running ? "Service running on " + Worker.Prefix : "Service failed to start";
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Stops the service before the base handler runs, so the window closes only after the
            // stop.
            _service.StopService(true);
            base.OnFormClosing(e);
        }
    }
}
