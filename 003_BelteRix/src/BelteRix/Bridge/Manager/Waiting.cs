using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace BelteRix.Bridge.Manager
{
    /// <summary>
    /// A small modal window that shows what is being done while a piece of work runs. The work
    /// starts once the window is showing and may read the controls; Run returns only when it has
    /// finished. An exception from the work is rethrown by Run.
    /// </summary>
    public class Waiting : RadForm
    {
        private readonly RadLabel lblMessage;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private Action<CancellationToken> _work;
        private ExceptionDispatchInfo _failure;

        public Waiting(string message)
        {
            lblMessage = new RadLabel();
            SuspendLayout();
            lblMessage.AutoSize = false;
            lblMessage.BackColor = SystemColors.Window;
            lblMessage.BorderStyle = BorderStyle.FixedSingle;
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.Font = new Font("Segoe UI", 10.2F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblMessage.Name = "lblMessage";
            lblMessage.Text = message;
            lblMessage.TextAlignment = ContentAlignment.MiddleCenter;
            lblMessage.ThemeName = "Fluent";

            ClientSize = new Size(360, 90);
            ControlBox = false;
            Controls.Add(lblMessage);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Waiting";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "  Please wait";
            ThemeName = "Fluent";
            TopMost = true;
            UseWaitCursor = true;
            ResumeLayout(false);
        }

        /// <summary>Shows the window, runs the work and closes the window when the work is done.</summary>
        public void Run(Action<CancellationToken> work)
        {
            _work = work;
            _failure = null;
            ShowDialog();
            _failure?.Throw();
        }

        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The work runs off the UI thread, so the window stays painted and work that waits on
            // asynchronous calls does not block the thread those calls come back to.
            try
            {
                await Task.Run(() => _work?.Invoke(_cancellation.Token));
            }
            catch (Exception ex)
            {
                _failure = ExceptionDispatchInfo.Capture(ex);
            }

            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cancellation.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
