using System;
using System.Drawing;
using System.Windows.Forms;

namespace ss_viewer_sharp
{
    /// <summary>
    /// The viewer's window: the main view, the thumbnail and the file info, with the menus that
    /// drive them. It hands its controls to sidescan_misc and sidescan_draw_image when it is
    /// built, so a file can be loaded as soon as it exists.
    /// </summary>
    public class main_window : Form
    {
        public main_window()
        {
            Text = "Sidescan Viewer";
            Size = new Size(1100, 800);

            PictureBox image_pbox = new PictureBox();
            image_pbox.Dock = DockStyle.Fill;
            image_pbox.BackColor = Color.White;
            image_pbox.BackgroundImageLayout = ImageLayout.None;

            PictureBox thumb_pbox = new PictureBox();
            thumb_pbox.Dock = DockStyle.Fill;
            thumb_pbox.BackColor = Color.White;
            thumb_pbox.BackgroundImageLayout = ImageLayout.None;

            TextBox info_text = new TextBox();
            info_text.Multiline = true;
            info_text.ReadOnly = true;
            info_text.ScrollBars = ScrollBars.Vertical;
            info_text.Dock = DockStyle.Bottom;
            info_text.Height = 240;

            Panel side_panel = new Panel();
            side_panel.Dock = DockStyle.Left;
            side_panel.Width = 240;
            side_panel.Controls.Add(thumb_pbox);
            side_panel.Controls.Add(info_text);

            StatusStrip status_strip = new StatusStrip();
            ToolStripStatusLabel status_label = new ToolStripStatusLabel();
            status_label.Spring = true;
            status_label.TextAlign = ContentAlignment.MiddleLeft;
            ToolStripProgressBar status_bar = new ToolStripProgressBar();
            status_strip.Items.Add(status_label);
            status_strip.Items.Add(status_bar);

            MenuStrip menu_strip = new MenuStrip();
            ToolStripMenuItem file_menu = new ToolStripMenuItem("&File");
            file_menu.DropDownItems.Add(new ToolStripMenuItem("&Open...", null, open_click, Keys.Control | Keys.O));
            ToolStripMenuItem ping_menu = new ToolStripMenuItem("&Load Pings...");
            file_menu.DropDownItems.Add(ping_menu);
            file_menu.DropDownItems.Add(new ToolStripSeparator());
            file_menu.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, delegate(object sender, EventArgs e) { Close(); }));
            menu_strip.Items.Add(file_menu);

            ToolStrip tool_strip = new ToolStrip();
            ToolStripButton ping_button = new ToolStripButton("Load Pings");
            tool_strip.Items.Add(ping_button);

            Controls.Add(image_pbox);
            Controls.Add(side_panel);
            Controls.Add(tool_strip);
            Controls.Add(menu_strip);
            Controls.Add(status_strip);
            MainMenuStrip = menu_strip;

            sidescan_draw_image.sidescan_image_pbox = image_pbox;
            sidescan_draw_image.sidescan_thumb_pbox = thumb_pbox;
            sidescan_misc.file_info_text = info_text;
            sidescan_misc.file_label = status_label;
            sidescan_misc.load_status = status_bar;
            sidescan_misc.load_ping_menu = ping_menu;
            sidescan_misc.load_ping_button = ping_button;
            ping_menu.Enabled = false;
            ping_button.Enabled = false;

            // Layout has placed the views by the time Resize is raised.
            Resize += delegate(object sender, EventArgs e)
            {
                if (WindowState == FormWindowState.Minimized) return;
                sidescan_draw_image.expose_sidescan_image();
                sidescan_draw_image.draw_thumb_zoom_box();
            };
        }

        private void open_click(object sender, EventArgs e)
        {
            OpenFileDialog open_dialog = new OpenFileDialog();
            open_dialog.Filter = "XTF files (*.xtf)|*.xtf|All files (*.*)|*.*";
            if (open_dialog.ShowDialog() == DialogResult.OK)
            {
                sidescan_misc.handle_file_load(open_dialog.FileName, false, false);
            }
        }
    }
}
