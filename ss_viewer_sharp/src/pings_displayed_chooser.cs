/*
 * Builds a modal dialog that reads the shared ping counts and current start_ping when it is
 * constructed, and writes the new window back only from the OK button's click handler. Cancel,
 * Escape or closing the form leave start_ping and stop_ping unchanged, so callers check for
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SidescanViewer;

namespace ss_viewer_sharp
{
    /// <summary>
    /// Picks the first ping to display when the file holds more pings than fit the bitmap. On OK
    /// the window start_ping to start_ping + pings_displayed is set for the next data pass.
    /// </summary>
    public class pings_displayed_chooser : Form
    {
        private NumericUpDown first_ping = new NumericUpDown();

        public pings_displayed_chooser()
        {
            Text = "Pings to Display";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 110);

            Label info = new Label();
            info.SetBounds(10, 10, 280, 30);
            info.Text = "The file holds " + sidescan_info.pings + " pings; " + sidescan_info.pings_displayed +
                        " are displayed. First ping to display:";
            Controls.Add(info);

            first_ping.SetBounds(10, 45, 120, 25);
            first_ping.Minimum = 0;
            // Math.Max keeps the maximum at 0 for a file with no pings; with 1200 pings the
            // highest first ping is 1199.
            first_ping.Maximum = Math.Max(0, sidescan_info.pings - 1);
            // NumericUpDown rejects a Value above Maximum, so a start_ping left over from a longer
            // file is clamped.
            first_ping.Value = Math.Min(sidescan_draw_image.start_ping, first_ping.Maximum);
            Controls.Add(first_ping);

            Button ok = new Button();
            ok.Text = "OK";
            ok.SetBounds(130, 75, 75, 25);
            ok.DialogResult = DialogResult.OK;
            ok.Click += delegate(object sender, EventArgs e)
            {
                sidescan_draw_image.start_ping = (int)first_ping.Value;
                // stop_ping can pass the file's end: first ping 1100 with 500 displayed in a
                // 1200-ping file gives 1600, and only 100 rows receive data.
                sidescan_draw_image.stop_ping = sidescan_draw_image.start_ping + sidescan_info.pings_displayed;
            };
            Controls.Add(ok);
            AcceptButton = ok;

            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.SetBounds(215, 75, 75, 25);
            cancel.DialogResult = DialogResult.Cancel;
            Controls.Add(cancel);
            CancelButton = cancel;
        }
    }
}
