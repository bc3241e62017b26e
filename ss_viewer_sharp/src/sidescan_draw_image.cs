/*
 * Holds the shared view state of the sidescan viewer and renders it. main_bitmap is the full
 * one-byte-per-pixel image, and the zoom_box_* fields select the rectangle of it, in bitmap
 * pixels, that fills the main picture box. Zoom, pan and thumbnail handlers first change the zoom
 * box, then call expose_sidescan_image to redraw the main view, which in turn draws the bottom
 * pick and range lines. They also call draw_thumb_zoom_box_only to mark the box on the thumbnail.
 * Each picture box uses BackgroundImage for imagery and Image as a transparent overlay for
 * rectangles, and all members are static, so every caller shares one view.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SidescanViewer;

namespace ss_viewer_sharp
{
    public class sidescan_draw_image
    {
        /// <summary>
        /// Full-resolution image filled by create_bitmap_data; most drawing methods here return at
        /// once while it is null.
        /// </summary>
        public static System.Drawing.Bitmap main_bitmap = null;

        public static PictureBox sidescan_image_pbox;
        public static PictureBox sidescan_thumb_pbox;

        public static decimal range_lines_resolution = 10;
        public static decimal range_lines_thickness = 1;
        public static System.Drawing.Color range_lines_color = System.Drawing.Color.Blue;
        /// <summary>
        /// draw_range_lines does nothing while this is false.
        /// </summary>
        public static bool do_draw_range_lines = false;

        public static int start_ping = 0;
        /// <summary>
        /// Set once, when the class is first used, from the Display_Pings setting.
        /// </summary>
        public static int stop_ping = start_ping + ss_viewer_sharp.Properties.Settings.Default.Display_Pings;
        /// <summary>
        /// Zoom box corners in main_bitmap pixels; after the update and clamp methods, x1/y1 is the
        /// top-left corner and x2/y2 are end bounds no larger than Width and Height. A value of -1
        /// in x1 or x2 is read by do_draw_zoom_box and do_finish_zoom_box as no corner set yet.
        /// </summary>
        public static int zoom_box_x1 = 0;
        public static int zoom_box_y1 = 0;
        public static int zoom_box_x2 = 10;
        public static int zoom_box_y2 = 10;
        /// <summary>
        /// Size of the box that do_finish_zoom_box centers on a click when zoom_box_x2 still holds
        /// -1.
        /// </summary>
        public static int zoom_box_width = 10;
        public static int zoom_box_height = 10;

        /// <summary>
        /// True while a new zoom box is being drawn: do_draw_zoom_box and do_finish_zoom_box act
        /// only when true, do_move_zoom_box and do_move_zoom_box_only only when false.
        /// </summary>
        public static Boolean zoom_on = false;
        /// <summary>
        /// Percentage of the current view kept on screen by the four do_pan_* steps; 10 moves the
        /// view by 90% of its size.
        /// </summary>
        public static int pan_overlap = 10;

        /// <summary>
        /// Writes one byte per pixel and skips only the row padding (Stride - Width), so
        /// main_bitmap must be one byte per pixel. Its width must also equal the inner loop count:
        /// pings_displayed when xtf_channel_view is XTF_SSPLOT, samples_max otherwise.
        /// </summary>
        public unsafe static void create_bitmap_data(byte[] byte_array, int pings, int samples)
        {
            Rectangle rect = new Rectangle(0, 0, main_bitmap.Width, main_bitmap.Height);
            System.Drawing.Imaging.BitmapData bitmapData = main_bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, main_bitmap.PixelFormat);

            byte* ptr = (byte*)(void*)bitmapData.Scan0;


            // In XTF_SSPLOT the image is transposed: bitmap rows are samples and columns are
            // pings, read from the ping-major source, which holds samples_max bytes per ping.
            if (sidescan_misc.xtf_channel_view == ss_defines.XTF_SSPLOT)
            {
                for (int y = 0; y < SidescanViewer.sidescan_info.samples_max; y++)
                {
                    for (int x = 0; x < SidescanViewer.sidescan_info.pings_displayed; x++)
                    {
                        // course range axis, fine along track axis in sonar format
                        *ptr = byte_array[y + SidescanViewer.sidescan_info.samples_max * x];
                        ptr++;
                    }

                    // GDI+ pads Stride to a multiple of four bytes; e.g. Width 1001 gives Stride
                    // 1004, so three bytes are skipped after each row.
                    ptr += bitmapData.Stride - main_bitmap.Width;
                }
            }
            else
            {
                // Other layouts copy one ping per row with samples across; ping 3, sample 10 comes
                // from index 10 + samples_max * 3.
                for (int y = 0; y < SidescanViewer.sidescan_info.pings_displayed; y++)
                {
                    for (int x = 0; x < SidescanViewer.sidescan_info.samples_max; x++)
                    {
                        *ptr = byte_array[x + SidescanViewer.sidescan_info.samples_max * y];
                        ptr++;
                    }

                    ptr += bitmapData.Stride - main_bitmap.Width;
                }
            }

            main_bitmap.UnlockBits(bitmapData);

        }

        public static void expose_sidescan_image()
        {
            if (main_bitmap == null)
            {
                return;
            }

            try
            {
                // The source rectangle is at least 20 bitmap pixels each way, matching the floor
                // in resize_zoom_box, so a tiny or zero-sized box still draws.
                int zoom_x_dist = zoom_box_x2 - zoom_box_x1;
                int zoom_y_dist = zoom_box_y2 - zoom_box_y1;
                if (zoom_x_dist < 20)
                {
                    zoom_x_dist = 20;
                }
                if (zoom_y_dist < 20)
                {
                    zoom_y_dist = 20;
                }
                // The background is only rebuilt when the control size differs from it, so it must
                // exist before the first call; with a null image Graphics.FromImage throws and the
                // catch shows the message.
                if (sidescan_image_pbox.BackgroundImage != null)
                {
                    if ((sidescan_image_pbox.Width != sidescan_image_pbox.BackgroundImage.Width) ||
                         (sidescan_image_pbox.Height != sidescan_image_pbox.BackgroundImage.Height))
                    {
                        sidescan_image_pbox.BackgroundImage.Dispose();
                        sidescan_image_pbox.BackgroundImage = null;
                        sidescan_image_pbox.BackgroundImage = new Bitmap(sidescan_image_pbox.Width, sidescan_image_pbox.Height);
                    }
                }

                Graphics gfx = Graphics.FromImage(sidescan_image_pbox.BackgroundImage);
                gfx.Clear(Color.White);

                Rectangle destRect = new Rectangle(0, 0, sidescan_image_pbox.Width, sidescan_image_pbox.Height);
                // Stretches the zoom region to fill the whole control, so the on-screen aspect
                // ratio follows the control, not the box.
                gfx.DrawImage(main_bitmap, destRect, zoom_box_x1, zoom_box_y1, zoom_x_dist, zoom_y_dist, GraphicsUnit.Pixel);

                gfx.Dispose();

                // The overlay is cleared to transparent, which erases any rubber-band rectangle
                // left by draw_new_zoom_box_only.
                if (sidescan_image_pbox.Image != null)
                {
                    if ((sidescan_image_pbox.Width != sidescan_image_pbox.Image.Width) ||
                         (sidescan_image_pbox.Height != sidescan_image_pbox.Image.Height))
                    {
                        sidescan_image_pbox.Image.Dispose();
                        sidescan_image_pbox.Image = null;
                        sidescan_image_pbox.Image = new Bitmap(sidescan_image_pbox.Width, sidescan_image_pbox.Height);
                    }
                }
                Graphics gfx2 = Graphics.FromImage(sidescan_image_pbox.Image);
                gfx2.Clear(Color.Transparent);
                gfx2.Dispose();


                // The bottom pick and, through it, the range lines are painted on top of the
                // freshly drawn background before the single invalidate.
                sidescan_draw_bottom.draw_bottom_pick();

                sidescan_image_pbox.Invalidate(new Rectangle(0, 0, sidescan_image_pbox.Width, sidescan_image_pbox.Height));
            }
            catch (Exception e)
            {
                MessageBox.Show("Failed to draw sidescan data to main window\nReturned: " + e.Message);
            }
        }

        public static void draw_new_zoom_box_only(int x, int y)
        {
            if (main_bitmap == null)
            {
                return;
            }

            try
            {
                // Builds a rectangle from the press point pan_pixel_pt to (x, y) in control
                // pixels, taking the smaller of each pair as the corner so width and height stay
                // non-negative; pressing at (50, 80) and dragging to (20, 100) gives corner (20,
                // 80), size 30 by 20.
                int start_x1 = 0;
                int start_y1 = 0;
                if (x < sidescan_misc.pan_pixel_pt.X)
                {
                    start_x1 = x;
                }
                else
                {
                    start_x1 = sidescan_misc.pan_pixel_pt.X;
                }

                if (y < sidescan_misc.pan_pixel_pt.Y)
                {
                    start_y1 = y;
                }
                else
                {
                    start_y1 = sidescan_misc.pan_pixel_pt.Y;
                }

                if (sidescan_image_pbox.Image != null)
                {
                    sidescan_image_pbox.Image.Dispose();
                }

                // A new overlay the size of the background replaces the old one on each call, so
                // only the current rectangle shows.
                sidescan_image_pbox.Image = new Bitmap(sidescan_image_pbox.BackgroundImage.Width, sidescan_image_pbox.BackgroundImage.Height);
                Graphics gfx = Graphics.FromImage(sidescan_image_pbox.Image);
                Pen pen1 = new Pen(Color.Red);

                gfx.DrawRectangle(pen1, start_x1, start_y1, Math.Abs(x - sidescan_misc.pan_pixel_pt.X), Math.Abs(y - sidescan_misc.pan_pixel_pt.Y));
                pen1.Dispose();
                gfx.Dispose();

                sidescan_image_pbox.Invalidate(new Rectangle(0, 0, sidescan_image_pbox.Width, sidescan_image_pbox.Height));
            }
            catch
            {
                MessageBox.Show("Failed to draw zoom box");
            }
        }

        public static void expose_thumb_image()
        {
            if (main_bitmap == null)
            {
                return;
            }

            try
            {
                // The thumbnail background is rebuilt on every call and shows all of main_bitmap
                // scaled to the control, without the zoom box.
                if (sidescan_thumb_pbox.BackgroundImage != null)
                {
                    sidescan_thumb_pbox.BackgroundImage.Dispose();
                    sidescan_thumb_pbox.BackgroundImage = null;
                }
                sidescan_thumb_pbox.BackgroundImage = new Bitmap(sidescan_thumb_pbox.Width, sidescan_thumb_pbox.Height);
                Graphics gfx = Graphics.FromImage(sidescan_thumb_pbox.BackgroundImage);

                Rectangle destRect = new Rectangle(0, 0, sidescan_thumb_pbox.Width, sidescan_thumb_pbox.Height);
                gfx.DrawImage(main_bitmap, destRect);
                gfx.Dispose();

                sidescan_thumb_pbox.Invalidate(new Rectangle(0, 0, sidescan_thumb_pbox.Width, sidescan_thumb_pbox.Height));
            }
            catch
            {
                MessageBox.Show("Failed to draw sidescan data to thumbnail view");
            }

        }

        public static void draw_thumb_zoom_box()
        {
            if (main_bitmap == null)
            {
                return;
            }

            try
            {
                // Bitmap pixels per thumbnail pixel; e.g. a 2000-wide bitmap in a 200-wide
                // thumbnail gives 10, so a zoom box from 500 to 900 is drawn at x 50, width 40.
                double width_factor = (double)main_bitmap.Width / sidescan_thumb_pbox.Width;
                double height_factor = (double)main_bitmap.Height / sidescan_thumb_pbox.Height;

                // The background is redrawn first; the rectangle then goes on a new transparent
                // overlay above it.
                expose_thumb_image();

                if (sidescan_thumb_pbox.Image != null)
                {
                    sidescan_thumb_pbox.Image.Dispose();
                }
                sidescan_thumb_pbox.Image = new Bitmap(sidescan_thumb_pbox.Width, sidescan_thumb_pbox.Height);
                Graphics gfx = Graphics.FromImage(sidescan_thumb_pbox.Image);
                Pen pen1 = new Pen(Color.Red);

                int width = (int)(Math.Abs(zoom_box_x2 - zoom_box_x1) / width_factor);
                int height = (int)(Math.Abs(zoom_box_y2 - zoom_box_y1) / height_factor);

                // Taking the smaller of each coordinate pair as the corner lets a box stored with
                // x2 < x1 or y2 < y1, as during do_draw_zoom_box, still draw correctly.
                int start_x1 = zoom_box_x1;
                if (zoom_box_x2 < start_x1)
                {
                    start_x1 = zoom_box_x2;
                }

                int start_y1 = zoom_box_y1;
                if (zoom_box_y2 < start_y1)
                {
                    start_y1 = zoom_box_y2;
                }

                gfx.DrawRectangle(pen1, new Rectangle((int)(start_x1 / width_factor),
                                                      (int)(start_y1 / height_factor),
                                                      width, height));
                pen1.Dispose();
                gfx.Dispose();
            }
            catch
            {
                MessageBox.Show("Failed to draw zoom box on thumbnail image");
            }


        }

        public static void draw_thumb_zoom_box_only()
        {
            if (main_bitmap == null)
            {
                return;
            }

            try
            {
                // Scales against the current BackgroundImage rather than the control, so
                // expose_thumb_image must have created it; unlike draw_thumb_zoom_box this keeps
                // the background and invalidates the thumbnail itself.
                double width_factor = (double)main_bitmap.Width / sidescan_thumb_pbox.BackgroundImage.Width;
                double height_factor = (double)main_bitmap.Height / sidescan_thumb_pbox.BackgroundImage.Height;

                if (sidescan_thumb_pbox.Image != null)
                {
                    sidescan_thumb_pbox.Image.Dispose();
                }
                sidescan_thumb_pbox.Image = new Bitmap(sidescan_thumb_pbox.BackgroundImage.Width, sidescan_thumb_pbox.BackgroundImage.Height);
                Graphics gfx = Graphics.FromImage(sidescan_thumb_pbox.Image);
                Pen pen1 = new Pen(Color.Red);

                int width = (int)(Math.Abs(zoom_box_x2 - zoom_box_x1) / width_factor);
                int height = (int)(Math.Abs(zoom_box_y2 - zoom_box_y1) / height_factor);

                int start_x1 = zoom_box_x1;
                if (zoom_box_x2 < start_x1)
                {
                    start_x1 = zoom_box_x2;
                }

                int start_y1 = zoom_box_y1;
                if (zoom_box_y2 < start_y1)
                {
                    start_y1 = zoom_box_y2;
                }

                gfx.DrawRectangle(pen1, new Rectangle((int)(start_x1 / width_factor),
                                                      (int)(start_y1 / height_factor),
                                                      width, height));
                pen1.Dispose();
                gfx.Dispose();

                sidescan_thumb_pbox.Invalidate(new Rectangle(0, 0, sidescan_thumb_pbox.Width, sidescan_thumb_pbox.Height));
            }
            catch
            {
                MessageBox.Show("Failed to draw zoom box on thumbnail image");
            }
        }

        public static void update_zoom_region(int x1, int y1, int x2, int y2)
        {
            // Orders each pair so x1 <= x2 and y1 <= y2, then slides the box back inside
            // main_bitmap while keeping its size.
            if (y1 > y2)
            {
                zoom_box_y1 = y2;
                zoom_box_y2 = y1;
            }
            else
            {
                zoom_box_y2 = y2;
                zoom_box_y1 = y1;
            }

            if (x1 > x2)
            {
                zoom_box_x1 = x2;
                zoom_box_x2 = x1;
            }
            else
            {
                zoom_box_x2 = x2;
                zoom_box_x1 = x1;
            }

            int y_size = zoom_box_y2 - zoom_box_y1;
            int x_size = zoom_box_x2 - zoom_box_x1;

            // The clamps shift the box rather than shrink it: with height 500, a box 450..550
            // becomes 400..500. Bottom is checked before top and left before right, so a box
            // taller than the bitmap ends with y1 = 0 and one wider than it ends with x2 = Width.
            if (zoom_box_y2 > sidescan_draw_image.main_bitmap.Height)
            {
                zoom_box_y2 = sidescan_draw_image.main_bitmap.Height;
                zoom_box_y1 = zoom_box_y2 - y_size;
            }

            if (zoom_box_y1 < 0)
            {
                zoom_box_y1 = 0;
                zoom_box_y2 = zoom_box_y1 + y_size;
            }

            if (zoom_box_x1 < 0)
            {
                zoom_box_x1 = 0;
                zoom_box_x2 = zoom_box_x1 + x_size;
            }

            if (zoom_box_x2 > sidescan_draw_image.main_bitmap.Width)
            {
                zoom_box_x2 = sidescan_draw_image.main_bitmap.Width;
                zoom_box_x1 = zoom_box_x2 - x_size;
            }
        }

        public static void update_zoom_region_pixel(int x1_pix, int y1_pix, int x2_pix, int y2_pix)
        {
            int x1 = 0;
            int y1 = 0;
            int x2 = 0;
            int y2 = 0;

            // Both corners are converted from main-view pixels to bitmap coordinates first; the
            // ordering and clamping below match update_zoom_region.
            sidescan_drawing.zoom_pixel_to_bitmap_coord(x1_pix, y1_pix, ref x1, ref y1);
            sidescan_drawing.zoom_pixel_to_bitmap_coord(x2_pix, y2_pix, ref x2, ref y2);

            if (y1 > y2)
            {
                zoom_box_y1 = y2;
                zoom_box_y2 = y1;
            }
            else
            {
                zoom_box_y2 = y2;
                zoom_box_y1 = y1;
            }

            if (x1 > x2)
            {
                zoom_box_x1 = x2;
                zoom_box_x2 = x1;
            }
            else
            {
                zoom_box_x2 = x2;
                zoom_box_x1 = x1;
            }

            int y_size = zoom_box_y2 - zoom_box_y1;
            int x_size = zoom_box_x2 - zoom_box_x1;

            if (zoom_box_y2 > sidescan_draw_image.main_bitmap.Height)
            {
                zoom_box_y2 = sidescan_draw_image.main_bitmap.Height;
                zoom_box_y1 = zoom_box_y2 - y_size;
            }

            if (zoom_box_y1 < 0)
            {
                zoom_box_y1 = 0;
                zoom_box_y2 = zoom_box_y1 + y_size;
            }

            if (zoom_box_x1 < 0)
            {
                zoom_box_x1 = 0;
                zoom_box_x2 = zoom_box_x1 + x_size;
            }

            if (zoom_box_x2 > sidescan_draw_image.main_bitmap.Width)
            {
                zoom_box_x2 = sidescan_draw_image.main_bitmap.Width;
                zoom_box_x1 = zoom_box_x2 - x_size;
            }
        }

        public static void resize_zoom_box(double zoom_level)
        {
            try
            {
                if (main_bitmap == null)
                {
                    return;
                }

                // Scales the box about its current center by zoom_level (below 1 zooms in), with a
                // floor of 20 pixels per side; e.g. box 100..300 with zoom 0.5 has center 200 and
                // size 100, giving 150..250.
                int x_size = zoom_box_x2 - zoom_box_x1;
                int y_size = zoom_box_y2 - zoom_box_y1;
                int x_center = zoom_box_x1 + x_size / 2;
                int y_center = zoom_box_y1 + y_size / 2;

                x_size = (int)(x_size * zoom_level);
                if (x_size < 20)
                {
                    x_size = 20;
                }

                y_size = (int)(y_size * zoom_level);
                if (y_size < 20)
                {
                    y_size = 20;
                }

                // Edges are clipped to the bitmap rather than shifted, so a box near an edge comes
                // out smaller than x_size or y_size.
                zoom_box_x1 = x_center - x_size / 2;
                if (zoom_box_x1 < 0)
                {
                    zoom_box_x1 = 0;
                }

                zoom_box_x2 = zoom_box_x1 + x_size;
                if (zoom_box_x2 > sidescan_draw_image.main_bitmap.Width)
                {
                    zoom_box_x2 = sidescan_draw_image.main_bitmap.Width;
                }

                zoom_box_y1 = y_center - y_size / 2;
                if (zoom_box_y1 < 0)
                {
                    zoom_box_y1 = 0;
                }

                zoom_box_y2 = zoom_box_y1 + y_size;
                if (zoom_box_y2 > sidescan_draw_image.main_bitmap.Height)
                {
                    zoom_box_y2 = sidescan_draw_image.main_bitmap.Height;
                }

                expose_sidescan_image();
                draw_thumb_zoom_box_only();
            }
            catch
            {
                MessageBox.Show("Failed to zoom on sidescan image");
            }
        }

        public static void resize_zoom_box_position(double zoom_level, int x, int y)
        {
            try
            {
                // Works like resize_zoom_box, but the new box is centered on the given point
                // instead of the old center.
                int x_size = zoom_box_x2 - zoom_box_x1;
                int y_size = zoom_box_y2 - zoom_box_y1;
                int x_center = x;
                int y_center = y;

                x_size = (int)(x_size * zoom_level);
                if (x_size < 20)
                {
                    x_size = 20;
                }

                y_size = (int)(y_size * zoom_level);
                if (y_size < 20)
                {
                    y_size = 20;
                }

                zoom_box_x1 = x_center - x_size / 2;
                if (zoom_box_x1 < 0)
                {
                    zoom_box_x1 = 0;
                }

                zoom_box_x2 = zoom_box_x1 + x_size;
                if (zoom_box_x2 > sidescan_draw_image.main_bitmap.Width)
                {
                    zoom_box_x2 = sidescan_draw_image.main_bitmap.Width;
                }

                zoom_box_y1 = y_center - y_size / 2;
                if (zoom_box_y1 < 0)
                {
                    zoom_box_y1 = 0;
                }

                zoom_box_y2 = zoom_box_y1 + y_size;
                if (zoom_box_y2 > sidescan_draw_image.main_bitmap.Height)
                {
                    zoom_box_y2 = sidescan_draw_image.main_bitmap.Height;
                }

                expose_sidescan_image();
                draw_thumb_zoom_box_only();
            }
            catch
            {
                MessageBox.Show("Failed to zoom on sidescan image");
            }
        }

        public static void draw_pan(int x, int y, int pix_x_start, int pix_y_start, int pix_x, int pix_y)
        {
            // The box moves by (x, y) bitmap pixels; update_zoom_region sorts each pair, so
            // passing the corners in swapped order gives the same result as passing them in order.
            zoom_box_y1 = zoom_box_y1 + y;
            zoom_box_y2 = zoom_box_y2 + y;
            zoom_box_x1 = zoom_box_x1 + x;
            zoom_box_x2 = zoom_box_x2 + x;

            update_zoom_region(zoom_box_x2, zoom_box_y2, zoom_box_x1, zoom_box_y1);

            // Instead of re-rendering from main_bitmap, the snapshot sidescan_misc.pan_image is
            // redrawn offset by the mouse movement since the drag began, with white filling the
            // uncovered strip.
            int x_move = pix_x - pix_x_start;
            int y_move = pix_y - pix_y_start;
            Graphics gfx = Graphics.FromImage(sidescan_image_pbox.BackgroundImage);
            gfx.Clear(Color.White);
            gfx.DrawImage(sidescan_misc.pan_image, x_move, y_move);
            gfx.Dispose();

            sidescan_image_pbox.Invalidate(new Rectangle(0, 0, sidescan_image_pbox.Width, sidescan_image_pbox.Height));
            draw_thumb_zoom_box_only();
        }


        public static void do_pan(int x, int y)
        {
            // Ends a drag by rendering the real view for the final zoom box and releasing the
            // snapshot; pan_image must be non-null here and is null afterwards.
            expose_sidescan_image();
            draw_thumb_zoom_box_only();

            sidescan_misc.pan_image.Dispose();
            sidescan_misc.pan_image = null;
        }

        public static void do_pan_down()
        {
            if (main_bitmap == null)
            {
                return;
            }

            int y_size = zoom_box_y2 - zoom_box_y1;

            // The new top sits pan_overlap percent of the height above the old bottom: box
            // 300..500 with overlap 10 becomes 480..680, before the clamp.
            int new_y = zoom_box_y2 - (int)Math.Round(((double)y_size * pan_overlap / 100.0));
            zoom_box_y1 = new_y;
            zoom_box_y2 = zoom_box_y1 + y_size;

            // Only the edge being approached is clamped, and the box slides back to keep its
            // height.
            if (zoom_box_y2 > sidescan_draw_image.main_bitmap.Height)
            {
                zoom_box_y2 = sidescan_draw_image.main_bitmap.Height;
                zoom_box_y1 = zoom_box_y2 - y_size;
            }

            expose_sidescan_image();
            draw_thumb_zoom_box_only();
        }

        public static void do_pan_up()
        {
            if (main_bitmap == null)
            {
                return;
            }

            int y_size = zoom_box_y2 - zoom_box_y1;

            // Mirror of do_pan_down: the new bottom sits pan_overlap percent of the height below
            // the old top, so box 300..500 becomes 120..320.
            int new_y = zoom_box_y1 + (int)Math.Round(((double)y_size * pan_overlap / 100.0));
            zoom_box_y2 = new_y;
            zoom_box_y1 = zoom_box_y2 - y_size;

            if (zoom_box_y1 < 0)
            {
                zoom_box_y1 = 0;
                zoom_box_y2 = zoom_box_y1 + y_size;
            }

            expose_sidescan_image();
            draw_thumb_zoom_box_only();

        }

        public static void do_pan_left()
        {
            if (main_bitmap == null)
            {
                return;
            }

            int x_size = zoom_box_x2 - zoom_box_x1;

            // The same step horizontally: width 400 at x1 = 1000 gives x2 = 1040 and x1 = 640,
            // before the left-edge clamp.
            int new_x = zoom_box_x1 + (int)Math.Round(((double)x_size * pan_overlap / 100.0));
            zoom_box_x2 = new_x;
            zoom_box_x1 = zoom_box_x2 - x_size;

            if (zoom_box_x1 < 0)
            {
                zoom_box_x1 = 0;
                zoom_box_x2 = zoom_box_x1 + x_size;
            }

            expose_sidescan_image();
            draw_thumb_zoom_box_only();

        }

        public static void do_pan_right()
        {
            if (main_bitmap == null)
            {
                return;
            }

            int x_size = zoom_box_x2 - zoom_box_x1;

            // The new left edge sits pan_overlap percent of the width inside the old right edge.
            int new_x = zoom_box_x2 - (int)Math.Round(((double)x_size * pan_overlap / 100.0));
            zoom_box_x1 = new_x;
            zoom_box_x2 = zoom_box_x1 + x_size;

            if (zoom_box_x2 > sidescan_draw_image.main_bitmap.Width)
            {
                zoom_box_x2 = sidescan_draw_image.main_bitmap.Width;
                zoom_box_x1 = zoom_box_x2 - x_size;
            }

            expose_sidescan_image();
            draw_thumb_zoom_box_only();
        }

        public static void do_draw_zoom_box(int x, int y)
        {
            if (main_bitmap == null)
            {
                return;
            }

            if (zoom_on)
            {
                int new_x = 0;
                int new_y = 0;

                // Maps the main-view pixel to bitmap coordinates and makes it the moving corner;
                // when zoom_box_x1 holds -1, the anchor corner is also set there. The pair is not
                // reordered here, and only the thumbnail overlay is redrawn.
                sidescan_drawing.full_pixel_to_bitmap_coord(x, y, ref new_x, ref new_y);

                if (zoom_box_x1 == -1)
                {
                    zoom_box_x1 = new_x;
                    zoom_box_y1 = new_y;
                }


                zoom_box_x2 = new_x;
                zoom_box_y2 = new_y;

                draw_thumb_zoom_box_only();
            }
        }

        public static void do_finish_zoom_box(int x, int y, double zoom_level)
        {
            if (main_bitmap == null)
            {
                return;
            }

            if (zoom_on)
            {
                int new_x = 0;
                int new_y = 0;

                sidescan_drawing.full_pixel_to_bitmap_coord(x, y, ref new_x, ref new_y);
                // zoom_box_x2 still at -1 means do_draw_zoom_box set no moving corner, so a
                // zoom_box_width by zoom_box_height box is centered on the release point and
                // scaled by 1/zoom_level; e.g. 10 by 10 with zoom_level 0.1 becomes 100 by 100.
                if (zoom_box_x2 == -1)
                {

                    zoom_box_x1 = new_x - zoom_box_width / 2;
                    zoom_box_x2 = zoom_box_x1 + zoom_box_width;

                    zoom_box_y1 = new_y - zoom_box_height / 2;
                    zoom_box_y2 = zoom_box_y1 + zoom_box_height;

                    resize_zoom_box(1 / zoom_level);
                }
                else
                {
                    // After a drag only x1 and y1 are compared with the release point: a release
                    // left of or above them swaps that pair, and otherwise x2 and y2 keep the last
                    // drag position.
                    if (zoom_box_x1 > new_x)
                    {
                        zoom_box_x2 = zoom_box_x1;
                        zoom_box_x1 = new_x;
                    }

                    if (zoom_box_y1 > new_y)
                    {
                        zoom_box_y2 = zoom_box_y1;
                        zoom_box_y1 = new_y;
                    }

                    draw_thumb_zoom_box_only();
                    expose_sidescan_image();
                }
                // Leaves draw mode, so the thumbnail move handlers apply again.
                zoom_on = false;
                sidescan_thumb_pbox.Cursor = Cursors.SizeAll;
            }
        }

        public static void do_move_zoom_box(int x, int y)
        {
            if (main_bitmap == null)
            {
                return;
            }

            if (zoom_on == false)
            {
                // Recenters the box on a thumbnail point while keeping its size, then clamps it as
                // update_zoom_region does; e.g. width 400 centered at x 100 gives x1 = -100,
                // shifted to 0..400. Both the thumbnail and the main view are redrawn.
                int y_size = zoom_box_y2 - zoom_box_y1;
                int x_size = zoom_box_x2 - zoom_box_x1;

                int new_x = 0;
                int new_y = 0;

                sidescan_drawing.thumb_pixel_to_bitmap_coord(x, y, ref new_x, ref new_y);

                zoom_box_y1 = new_y - y_size / 2;
                zoom_box_y2 = zoom_box_y1 + y_size;

                zoom_box_x1 = new_x - x_size / 2;
                zoom_box_x2 = zoom_box_x1 + x_size;

                if (zoom_box_y2 > sidescan_draw_image.main_bitmap.Height)
                {
                    zoom_box_y2 = sidescan_draw_image.main_bitmap.Height;
                    zoom_box_y1 = zoom_box_y2 - y_size;
                }

                if (zoom_box_y1 < 0)
                {
                    zoom_box_y1 = 0;
                    zoom_box_y2 = zoom_box_y1 + y_size;
                }

                if (zoom_box_x1 < 0)
                {
                    zoom_box_x1 = 0;
                    zoom_box_x2 = zoom_box_x1 + x_size;
                }

                if (zoom_box_x2 > sidescan_draw_image.main_bitmap.Width)
                {
                    zoom_box_x2 = sidescan_draw_image.main_bitmap.Width;
                    zoom_box_x1 = zoom_box_x2 - x_size;
                }

                draw_thumb_zoom_box_only();
                expose_sidescan_image();
            }
        }


        public static void do_move_zoom_box_only(int x, int y)
        {
            if (main_bitmap == null)
            {
                return;
            }

            if (zoom_on == false)
            {
                int y_size = zoom_box_y2 - zoom_box_y1;
                int x_size = zoom_box_x2 - zoom_box_x1;

                int new_x = 0;
                int new_y = 0;

                // Same placement as do_move_zoom_box, but only the thumbnail overlay is redrawn;
                // the main view keeps its old picture until an expose_sidescan_image call.
                sidescan_drawing.thumb_pixel_to_bitmap_coord(x, y, ref new_x, ref new_y);

                zoom_box_y1 = new_y - y_size / 2;
                zoom_box_y2 = zoom_box_y1 + y_size;

                zoom_box_x1 = new_x - x_size / 2;
                zoom_box_x2 = zoom_box_x1 + x_size;

                if (zoom_box_y2 > sidescan_draw_image.main_bitmap.Height)
                {
                    zoom_box_y2 = sidescan_draw_image.main_bitmap.Height;
                    zoom_box_y1 = zoom_box_y2 - y_size;
                }

                if (zoom_box_y1 < 0)
                {
                    zoom_box_y1 = 0;
                    zoom_box_y2 = zoom_box_y1 + y_size;
                }

                if (zoom_box_x1 < 0)
                {
                    zoom_box_x1 = 0;
                    zoom_box_x2 = zoom_box_x1 + x_size;
                }

                if (zoom_box_x2 > sidescan_draw_image.main_bitmap.Width)
                {
                    zoom_box_x2 = sidescan_draw_image.main_bitmap.Width;
                    zoom_box_x1 = zoom_box_x2 - x_size;
                }

                draw_thumb_zoom_box_only();
            }
        }

        public static void draw_range_lines()
        {
            if ((main_bitmap == null) || (do_draw_range_lines == false))
            {
                return;
            }

            try
            {
                int bitmap_center = main_bitmap.Width / 2;

                // Bitmap pixels per range unit from the center column to an edge: width 1000 and
                // range_max 50 give 10.
                double range_to_pixel_scaling = bitmap_center / SidescanViewer.sidescan_info.range_max;
                Graphics gfx = Graphics.FromImage(sidescan_image_pbox.BackgroundImage);
                Pen pen1 = new Pen(range_lines_color, (float)range_lines_thickness);
                Font drawFont = new Font("Arial", 8, FontStyle.Bold);
                SolidBrush drawBrush = new SolidBrush(range_lines_color);

                // Starts one step above range_max (range 50 at spacing 10 gives 60), and the loop
                // below steps down until the value is no farther than the port range at the zoom
                // box's left edge; x1 = 100 in the example gives 40.
                int range_lines = (int)(SidescanViewer.sidescan_info.range_max / (double)range_lines_resolution) + 1;
                double current_range_line = (double)range_lines_resolution * range_lines;
                // Lines span the overlay Image's height, with labels one font height above its
                // bottom.
                int image_height = sidescan_image_pbox.Image.Height;

                while (current_range_line > (((double)bitmap_center - zoom_box_x1) / range_to_pixel_scaling))
                {
                    current_range_line = current_range_line - (double)range_lines_resolution;
                }
                // One left-to-right sweep over the visible columns. On the port side range falls
                // as x grows, so a line is drawn at the first column whose range reaches the
                // current value (40 at x 100, 30 at x 200, ... 10 at x 400), and the value then
                // steps down.
                for (int x = zoom_box_x1; x < zoom_box_x2; x++)
                {
                    if (x < bitmap_center)
                    {
                        double new_range_ref = ((double)bitmap_center - x) / range_to_pixel_scaling;

                        if (new_range_ref <= current_range_line)
                        {
                            int zoom_x = 0;
                            int zoom_y = 0;
                            // Converts the bitmap column to main-view pixels so the lines follow
                            // the current zoom.
                            sidescan_drawing.bitmap_coord_to_zoom_pixel(x, 0, ref zoom_x, ref zoom_y);
                            gfx.DrawLine(pen1, new Point(zoom_x, 0), new Point(zoom_x, image_height));
                            gfx.DrawString(string.Format("{0:f1}", current_range_line), drawFont, drawBrush, zoom_x, image_height - (int)(drawFont.GetHeight() + 1));
                            current_range_line = current_range_line - (double)range_lines_resolution;
                        }
                    }
                    else
                    {
                        // A negative value left by the port sweep is reset to 0, so starboard
                        // numbering starts at the center. When the box starts right of center, the
                        // loop raises the value to the first line inside the view: x1 = 700 gives
                        // 20.
                        if (current_range_line < 0.0)
                        {
                            current_range_line = 0.0;
                        }
                        while (current_range_line < (((double)zoom_box_x1 - bitmap_center) / range_to_pixel_scaling))
                        {
                            current_range_line = current_range_line + (double)range_lines_resolution;
                        }
                        double new_range_ref = ((double)x - bitmap_center) / range_to_pixel_scaling;

                        // Starboard range grows with x, so a line is drawn once the column reaches
                        // the current value (0 at x 500, 10 at x 600 in the example), and the
                        // value then steps up.
                        if (new_range_ref >= current_range_line)
                        {
                            int zoom_x = 0;
                            int zoom_y = 0;
                            sidescan_drawing.bitmap_coord_to_zoom_pixel(x, 0, ref zoom_x, ref zoom_y);
                            gfx.DrawLine(pen1, new Point(zoom_x, 0), new Point(zoom_x, image_height));
                            gfx.DrawString(string.Format("{0:f1}", current_range_line), drawFont, drawBrush, zoom_x, image_height - (int)(drawFont.GetHeight() + 1));
                            current_range_line = current_range_line + (double)range_lines_resolution;
                        }
                    }
                }

                pen1.Dispose();
                drawFont.Dispose();
                drawBrush.Dispose();
                gfx.Dispose();

                sidescan_image_pbox.Invalidate(new Rectangle(0, 0, sidescan_image_pbox.Width, sidescan_image_pbox.Height));
            }
            catch
            {
            }
        }
    }
}
