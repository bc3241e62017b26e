using System;
using System.Drawing;
using System.Windows.Forms;

namespace ss_viewer_sharp
{
    /// <summary>
    /// Asks which channels of a file with more than two sonar channels are shown. Each choice is
    /// enabled by its flag, sets sidescan_misc.xtf_channel_view and closes the dialog.
    /// </summary>
    public class channel_dialog : Form
    {
        public channel_dialog(bool ss3, bool ss2, bool ss0)
        {
            Text = "Choose Channels";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(260, 130);

            add_choice("Sidescan channel", ss_defines.XTF_SSPLOT, ss0, 10);
            add_choice("First beam angle pair", ss_defines.XTF_DOBOTH, ss2, 50);
            add_choice("Second beam angle pair", ss_defines.XTF_ANGLEPLOT, ss3, 90);
        }

        private void add_choice(string text, int view, bool enabled, int top)
        {
            Button choice = new Button();
            choice.Text = text;
            choice.Enabled = enabled;
            choice.SetBounds(20, top, 220, 30);
            choice.Click += delegate(object sender, EventArgs e)
            {
                sidescan_misc.xtf_channel_view = view;
                Close();
            };
            Controls.Add(choice);
        }
    }
}
