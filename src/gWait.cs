/*
 * Keeps one modeless wait window across calls: the first non-empty message builds it, later
 * messages only change its label, and an empty message disposes it so the next message builds a
 * new one.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BaseModule
{
	internal static class gWait
	{
        private static Form _waitForm;
        private static Label _waitLabel;

        // Shows the message in a small wait window over a marquee bar; "" closes the window.
        internal static void ShowProgressBar(string message)
        {
            // message must not be null, since its Length is read first.
            if (message.Length == 0)
            {
                if (_waitForm is not null)
                {
                    _waitForm.Close();
                    _waitForm.Dispose();
                    // Nulling the field makes the next message build a fresh window, as a disposed
                    // form cannot be shown again.
                    _waitForm = null;
                }
                return;
            }

            if (_waitForm is null)
            {
                _waitForm = new Form();
                _waitForm.Text = "Please Wait";
                _waitForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                _waitForm.ControlBox = false;
                _waitForm.ShowInTaskbar = false;
                _waitForm.StartPosition = FormStartPosition.CenterScreen;
                _waitForm.ClientSize = new Size(320, 70);
                _waitLabel = new Label();
                _waitLabel.SetBounds(10, 10, 300, 20);
                ProgressBar bar = new ProgressBar();
                bar.Style = ProgressBarStyle.Marquee;
                bar.SetBounds(10, 38, 300, 20);
                _waitForm.Controls.Add(_waitLabel);
                _waitForm.Controls.Add(bar);
                _waitForm.Show();
            }

            _waitLabel.Text = message;
            _waitForm.Refresh();
            // Pumping pending messages lets the window paint and its marquee move while the caller
            // keeps the UI thread busy.
            Application.DoEvents();
        }
	}
}
