/*
 * Builds the viewer's main window in code and turns menu, toolbar and mouse input into calls on
 * the static classes sidescan_misc, sidescan_draw_image and sidescan_drawing, which hold the state
 * all of them share. The constructor lays out and docks the views, then stores the controls in
 * those classes' static fields. Loading goes through load_file, which passes the Options checks to
 * sidescan_misc.handle_file_load. Colour items change flags in sidescan_drawing and then rebuild
 * the palette. On the main view a left drag either pans or, once Zoom Box has set zoom_on, draws a
 * zoom box; press, move and release each branch on that flag.
 */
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
        /// <summary>
        /// These four items are fields, not locals, because load_file and reopen_file read or set
        /// their Checked state outside the constructor.
        /// </summary>
        private ToolStripMenuItem invert_item = new ToolStripMenuItem("&Invert");
        private ToolStripMenuItem equalize_item = new ToolStripMenuItem("&Equalize");
        private ToolStripMenuItem slant_item = new ToolStripMenuItem("&Slant Correct");
        private ToolStripMenuItem beam_item = new ToolStripMenuItem("&Beam Correct");
        /// <summary>
        /// Lighter multiplies the gamma by this step and Darker divides by it, so from 1.0 two
        /// Lighter clicks give 1.25 and then 1.5625, and a Darker click steps back down.
        /// </summary>
        private const double gamma_step = 1.25;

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
            // Starts disabled; it and the toolbar button are handed to sidescan_misc below and
            // share one click handler.
            ToolStripMenuItem ping_menu = new ToolStripMenuItem("&Load Pings...");
            file_menu.DropDownItems.Add(ping_menu);
            file_menu.DropDownItems.Add(new ToolStripMenuItem("&Calculate Beam Pattern", null, calculate_beam_click));
            file_menu.DropDownItems.Add(new ToolStripSeparator());
            // Closing the main form ends Application.Run in Main, which ends the program.
            file_menu.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, delegate(object sender, EventArgs e) { Close(); }));
            menu_strip.Items.Add(file_menu);

            ToolStripMenuItem view_menu = new ToolStripMenuItem("&View");
            view_menu.DropDownItems.Add(new ToolStripMenuItem("Zoom &In", null, delegate(object sender, EventArgs e) { sidescan_draw_image.resize_zoom_box(0.5); }, Keys.Control | Keys.Oemplus));
            view_menu.DropDownItems.Add(new ToolStripMenuItem("Zoom &Out", null, delegate(object sender, EventArgs e) { sidescan_draw_image.resize_zoom_box(2.0); }, Keys.Control | Keys.OemMinus));
            view_menu.DropDownItems.Add(new ToolStripMenuItem("Zoom &Box", null, zoom_box_click, Keys.Control | Keys.B));
            view_menu.DropDownItems.Add(new ToolStripSeparator());
            view_menu.DropDownItems.Add(new ToolStripMenuItem("Pan &Up", null, delegate(object sender, EventArgs e) { sidescan_draw_image.do_pan_up(); }, Keys.Control | Keys.Up));
            view_menu.DropDownItems.Add(new ToolStripMenuItem("Pan &Down", null, delegate(object sender, EventArgs e) { sidescan_draw_image.do_pan_down(); }, Keys.Control | Keys.Down));
            view_menu.DropDownItems.Add(new ToolStripMenuItem("Pan &Left", null, delegate(object sender, EventArgs e) { sidescan_draw_image.do_pan_left(); }, Keys.Control | Keys.Left));
            view_menu.DropDownItems.Add(new ToolStripMenuItem("Pan &Right", null, delegate(object sender, EventArgs e) { sidescan_draw_image.do_pan_right(); }, Keys.Control | Keys.Right));
            view_menu.DropDownItems.Add(new ToolStripSeparator());
            ToolStripMenuItem range_item = new ToolStripMenuItem("R&ange Lines");
            range_item.CheckOnClick = true;
            // CheckOnClick flips Checked before Click is raised, so the handler reads the new
            // state. The flag must be set before the redraw, or the view is drawn with the old
            // setting.
            range_item.Click += delegate(object sender, EventArgs e)
            {
                sidescan_draw_image.do_draw_range_lines = range_item.Checked;
                sidescan_draw_image.expose_sidescan_image();
            };
            view_menu.DropDownItems.Add(range_item);
            menu_strip.Items.Add(view_menu);

            ToolStripMenuItem colour_menu = new ToolStripMenuItem("&Colour");
            invert_item.CheckOnClick = true;
            // remake_palette passes the invert flag to make_color_pallete, so the flag must be set
            // first.
            invert_item.Click += delegate(object sender, EventArgs e)
            {
                sidescan_drawing.ss_color_invert = invert_item.Checked;
                remake_palette();
            };
            colour_menu.DropDownItems.Add(invert_item);
            equalize_item.CheckOnClick = true;
            equalize_item.Click += delegate(object sender, EventArgs e)
            {
                sidescan_drawing.ss_color_equalize = equalize_item.Checked;
                remake_palette();
            };
            colour_menu.DropDownItems.Add(equalize_item);
            colour_menu.DropDownItems.Add(new ToolStripMenuItem("&Lighter", null, delegate(object sender, EventArgs e) { sidescan_drawing.ss_color_gamma *= gamma_step; remake_palette(); }, Keys.Control | Keys.L));
            colour_menu.DropDownItems.Add(new ToolStripMenuItem("&Darker", null, delegate(object sender, EventArgs e) { sidescan_drawing.ss_color_gamma /= gamma_step; remake_palette(); }, Keys.Control | Keys.D));
            menu_strip.Items.Add(colour_menu);

            // Either correction applies from the next load, so a change reopens the open file.
            ToolStripMenuItem options_menu = new ToolStripMenuItem("&Options");
            // CheckOnClick has already flipped Checked when reopen_file runs, so load_file passes
            // the new setting to the reload.
            slant_item.CheckOnClick = true;
            slant_item.Click += delegate(object sender, EventArgs e) { reopen_file(); };
            options_menu.DropDownItems.Add(slant_item);
            beam_item.CheckOnClick = true;
            beam_item.Click += delegate(object sender, EventArgs e) { reopen_file(); };
            options_menu.DropDownItems.Add(beam_item);
            menu_strip.Items.Add(options_menu);

            ToolStrip tool_strip = new ToolStrip();
            ToolStripButton ping_button = new ToolStripButton("Load Pings");
            tool_strip.Items.Add(ping_button);

            // Docking is laid out from the last added control back to the first: the status strip
            // takes the bottom, then the menu and tool strips the top, the side panel the left,
            // and the fill view gets whatever is left. Reordering these lines changes that layout.
            Controls.Add(image_pbox);
            Controls.Add(side_panel);
            Controls.Add(tool_strip);
            Controls.Add(menu_strip);
            Controls.Add(status_strip);
            MainMenuStrip = menu_strip;

            // The handlers below reach the controls only through these static fields; building a
            // second main_window would point them at its controls.
            sidescan_draw_image.sidescan_image_pbox = image_pbox;
            sidescan_draw_image.sidescan_thumb_pbox = thumb_pbox;
            sidescan_misc.file_info_text = info_text;
            sidescan_misc.file_label = status_label;
            sidescan_misc.load_status = status_bar;
            sidescan_misc.load_ping_menu = ping_menu;
            sidescan_misc.load_ping_button = ping_button;
            // Nothing is open yet, so there are no pings to load.
            ping_menu.Enabled = false;
            ping_button.Enabled = false;
            ping_menu.Click += load_pings_click;
            ping_button.Click += load_pings_click;

            // Press records the start point, move pans or drags the zoom box, and release finishes
            // whichever was begun.
            image_pbox.MouseDown += image_mouse_down;
            image_pbox.MouseMove += image_mouse_move;
            image_pbox.MouseUp += image_mouse_up;
            image_pbox.MouseWheel += image_mouse_wheel;
            // The wheel goes to the control with the focus.
            image_pbox.MouseEnter += delegate(object sender, EventArgs e) { image_pbox.Focus(); };
            // While the left button is held each move calls the _only variant; the release then
            // calls do_move_zoom_box at the final point.
            thumb_pbox.MouseMove += delegate(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left) sidescan_draw_image.do_move_zoom_box_only(e.X, e.Y);
            };
            thumb_pbox.MouseUp += delegate(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left) sidescan_draw_image.do_move_zoom_box(e.X, e.Y);
            };

            // Layout has placed the views by the time Resize is raised.
            Resize += delegate(object sender, EventArgs e)
            {
                // A minimized window still raises Resize, and there is no visible view to draw
                // then.
                if (WindowState == FormWindowState.Minimized) return;
                sidescan_draw_image.expose_sidescan_image();
                sidescan_draw_image.draw_thumb_zoom_box();
            };
        }

        private void open_click(object sender, EventArgs e)
        {
            OpenFileDialog open_dialog = new OpenFileDialog();
            open_dialog.Filter = "XTF files (*.xtf)|*.xtf|All files (*.*)|*.*";
            // A cancelled dialog leaves the open file and view as they were.
            if (open_dialog.ShowDialog() == DialogResult.OK)
            {
                load_file(open_dialog.FileName);
            }
        }

        private void load_file(string filename)
        {
            // The Options checks are read at each load, so the corrections follow the menu at the
            // moment of loading.
            sidescan_misc.handle_file_load(filename, slant_item.Checked, beam_item.Checked);
            // The load may set these flags, so the menu checks are read back from them afterwards
            // to match.
            invert_item.Checked = sidescan_drawing.ss_color_invert;
            equalize_item.Checked = sidescan_drawing.ss_color_equalize;
        }

        private void reopen_file()
        {
            // With no file open the toggle only changes the check, and it applies to the next file
            // opened.
            if (SidescanViewer.sidescan_info.filename != null) load_file(SidescanViewer.sidescan_info.filename);
        }

        /// <summary>
        /// Writes the open file's .beam file beside it, for Beam Correct.
        /// </summary>
        private void calculate_beam_click(object sender, EventArgs e)
        {
            // No bitmap means no file is loaded, so there is nothing to compute a beam pattern
            // from.
            if (sidescan_draw_image.main_bitmap == null) return;
            sidescan_misc.read_xtf_file(SidescanViewer.sidescan_info.filename, ss_defines.LOAD_BEAM, ss_defines.BEAM_BLOCK_PINGS);
        }

        private void remake_palette()
        {
            sidescan_drawing.make_color_pallete(sidescan_drawing.ss_color_table, sidescan_drawing.ss_color_invert);
        }

        private void load_pings_click(object sender, EventArgs e)
        {
            pings_displayed_chooser chooser = new pings_displayed_chooser();
            // Cancelling the chooser leaves the current pings on screen.
            if (chooser.ShowDialog() != DialogResult.OK) return;
            // A failed read returns before any redraw, so the old view stays.
            if (!sidescan_misc.read_xtf_file(SidescanViewer.sidescan_info.filename, ss_defines.LOAD_PINGS, 0)) return;
            // The thumbnail box, the main view and the info text are refreshed in that order after
            // the new pings are in.
            sidescan_draw_image.draw_thumb_zoom_box();
            sidescan_draw_image.expose_sidescan_image();
            sidescan_misc.print_file_info();
        }

        /// <summary>
        /// The main view shows the whole bitmap while the next box is drawn on it.
        /// </summary>
        private void zoom_box_click(object sender, EventArgs e)
        {
            Bitmap bitmap = sidescan_draw_image.main_bitmap;
            if (bitmap == null) return;
            sidescan_draw_image.update_zoom_region(0, 0, bitmap.Width, bitmap.Height);
            sidescan_draw_image.expose_sidescan_image();
            sidescan_draw_image.zoom_box_width = bitmap.Width;
            sidescan_draw_image.zoom_box_height = bitmap.Height;
            // The mouse handlers check zoom_on, so from here a left drag draws a box instead of
            // panning.
            sidescan_draw_image.zoom_on = true;
            sidescan_draw_image.zoom_box_x1 = -1;
            sidescan_draw_image.zoom_box_x2 = -1;
        }

        private void image_mouse_down(object sender, MouseEventArgs e)
        {
            // Only a left press counts, and only once a bitmap exists.
            if (e.Button != MouseButtons.Left || sidescan_draw_image.main_bitmap == null) return;
            // pan_pixel_pt keeps the press point for the whole drag, while pan_coord_pt below is
            // moved on each event.
            sidescan_misc.pan_pixel_pt = e.Location;
            if (!sidescan_draw_image.zoom_on)
            {
                sidescan_misc.pan_coord_pt = e.Location;
                // The Bitmap constructor makes a copy of the shown image; a non-null pan_image is
                // what lets move and release pan.
                sidescan_misc.pan_image = new Bitmap(sidescan_draw_image.sidescan_image_pbox.BackgroundImage);
            }
        }

        private void image_mouse_move(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            if (sidescan_draw_image.zoom_on)
            {
                sidescan_draw_image.draw_new_zoom_box_only(e.X, e.Y);
                sidescan_draw_image.do_draw_zoom_box(e.X, e.Y);
            }
            else if (sidescan_misc.pan_image != null)
            {
                // The move since the last event, in bitmap pixels; the box moves against the mouse.
                int last_x = 0, last_y = 0, new_x = 0, new_y = 0;
                sidescan_drawing.zoom_pixel_to_bitmap_coord(sidescan_misc.pan_coord_pt.X, sidescan_misc.pan_coord_pt.Y, ref last_x, ref last_y);
                sidescan_drawing.zoom_pixel_to_bitmap_coord(e.X, e.Y, ref new_x, ref new_y);
                // If the previous point maps to bitmap x 400 and the new one to 410, draw_pan gets
                // -10 for x.
                sidescan_draw_image.draw_pan(last_x - new_x, last_y - new_y, sidescan_misc.pan_pixel_pt.X, sidescan_misc.pan_pixel_pt.Y, e.X, e.Y);
                // Updating the previous point after each move keeps every delta relative to the
                // last event rather than the press.
                sidescan_misc.pan_coord_pt = e.Location;
            }
        }

        private void image_mouse_up(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            if (sidescan_draw_image.zoom_on)
            {
                sidescan_draw_image.do_finish_zoom_box(e.X, e.Y, 2);
            }
            else if (sidescan_misc.pan_image != null)
            {
                // Release hands the final mouse point to do_pan to end the drag.
                sidescan_draw_image.do_pan(e.X, e.Y);
            }
        }

        private void image_mouse_wheel(object sender, MouseEventArgs e)
        {
            // The wheel is ignored until a file is loaded.
            if (sidescan_draw_image.main_bitmap == null) return;
            int x = 0, y = 0;
            sidescan_drawing.zoom_pixel_to_bitmap_coord(e.X, e.Y, ref x, ref y);
            // A wheel turned away from the user (Delta 120) passes 0.5 as Zoom In does, and toward
            // the user passes 2.0 as Zoom Out does, both about the bitmap point under the cursor.
            sidescan_draw_image.resize_zoom_box_position(e.Delta > 0 ? 0.5 : 2.0, x, y);
        }
    }
}
