using System;
using System.Drawing;
using System.Windows.Forms;

namespace ss_viewer_sharp
{
    /// <summary>
    /// Shows the program's name for a moment at start-up, then closes itself so that Main goes on
    /// to the main window.
    /// </summary>
    public class splash : Form
    {
        private Timer close_timer = new Timer();

        public splash()
        {
            Text = "Sidescan Viewer";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(360, 160);
            BackColor = Color.Navy;

            Label name_label = new Label();
            name_label.Dock = DockStyle.Fill;
            name_label.TextAlign = ContentAlignment.MiddleCenter;
            name_label.ForeColor = Color.White;
            name_label.Font = new Font(FontFamily.GenericSansSerif, 18, FontStyle.Bold);
            name_label.Text = "Sidescan Viewer\nXTF sonar files";
            Controls.Add(name_label);

            close_timer.Interval = 1500;
            close_timer.Tick += delegate(object sender, EventArgs e) { close_timer.Stop(); Close(); };
            close_timer.Start();
        }
    }
}
