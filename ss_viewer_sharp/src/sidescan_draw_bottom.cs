/*
 * Overlays the bottom-pick trace on the zoomed sidescan view as two mirrored polylines, one on
 * each side of main_bitmap's center column. They are drawn straight onto the main picture box's
 * BackgroundImage, using the zoom box and its scaling from sidescan_draw_image and the picks from
 * sidescan_misc. It then calls draw_range_lines and invalidates, so it must run after the
 * background has been rendered from main_bitmap.
 */
using System.Drawing;
using System.Windows.Forms;

using SidescanViewer;

namespace ss_viewer_sharp
{
    public class sidescan_draw_bottom
    {
        public static Color port_color = Color.Red;
        public static Color starboard_color = Color.Green;

        public static void draw_bottom_pick()
        {
            // In the XTF_SSPLOT layout main_bitmap holds pings along x, so the center-mirrored
            // geometry below has no meaning there and nothing is drawn.
            if ((sidescan_draw_image.main_bitmap == null) || (sidescan_misc.xtf_channel_view == ss_defines.XTF_SSPLOT))
            {
                return;
            }

            int old_bottom_pick = 0;
            int old_ping = 0;
            int center_offset = sidescan_draw_image.main_bitmap.Width / 2;

            Graphics gfx = Graphics.FromImage(sidescan_draw_image.sidescan_image_pbox.BackgroundImage);
            Pen starboard_pen = new Pen(starboard_color);
            Pen port_pen = new Pen(port_color);


            // View pixels per bitmap pixel; e.g. an 800-wide control showing zoom columns 100..500
            // gives 2.0.
            double bitmap_to_view_x = (double)sidescan_draw_image.sidescan_image_pbox.Width / (sidescan_draw_image.zoom_box_x2 - sidescan_draw_image.zoom_box_x1);
            double bitmap_to_view_y = (double)sidescan_draw_image.sidescan_image_pbox.Height / (sidescan_draw_image.zoom_box_y2 - sidescan_draw_image.zoom_box_y1);


            for (int y = sidescan_draw_image.zoom_box_y1; y < sidescan_draw_image.zoom_box_y2; y++)
            {
                // Bitmap rows run opposite to the array: with 500 pings displayed, row 0 reads
                // entry 499 and row 499 reads entry 0.
                int new_bottom_pick = sidescan_misc.bottom_pick_array[SidescanViewer.sidescan_info.pings_displayed - 1 - y];

                // Each segment joins the previous row to this one, so the first row only seeds
                // old_bottom_pick and old_ping.
                if (y > sidescan_draw_image.zoom_box_y1)
                {
                    // Starboard lies right of center: in a 1000-wide bitmap (center 500) a pick of
                    // 120 lands at column 620, then shifts left by zoom_box_x1 to become relative
                    // to the view.
                    int new_x = new_bottom_pick + center_offset - sidescan_draw_image.zoom_box_x1;
                    int old_x = old_bottom_pick + center_offset - sidescan_draw_image.zoom_box_x1;
                    int new_y = y - sidescan_draw_image.zoom_box_y1;
                    int old_y = old_ping - sidescan_draw_image.zoom_box_y1;

                    new_x = (int)(new_x * bitmap_to_view_x);
                    old_x = (int)(old_x * bitmap_to_view_x);
                    new_y = (int)(new_y * bitmap_to_view_y);
                    old_y = (int)(old_y * bitmap_to_view_y);

                    gfx.DrawLine(starboard_pen,
                        new Point(new_x, new_y),
                        new Point(old_x, old_y));

                    // Port mirrors the same pick to the left of center, column 380 in the example
                    // above; the y values are shared with the starboard segment.
                    new_x = center_offset - new_bottom_pick - sidescan_draw_image.zoom_box_x1;
                    old_x = center_offset - old_bottom_pick - sidescan_draw_image.zoom_box_x1;

                    new_x = (int)(new_x * bitmap_to_view_x);
                    old_x = (int)(old_x * bitmap_to_view_x);

                    gfx.DrawLine(port_pen,
                        new Point(new_x, new_y),
                        new Point(old_x, old_y));

                }

                old_bottom_pick = new_bottom_pick;
                old_ping = y;
            }

            starboard_pen.Dispose();
            port_pen.Dispose();
            gfx.Dispose();

            // Range lines are drawn last, so they sit above the trace on the same background
            // image.
            sidescan_draw_image.draw_range_lines();

            sidescan_draw_image.sidescan_image_pbox.Invalidate(new Rectangle(0, 0, sidescan_draw_image.sidescan_image_pbox.Width, sidescan_draw_image.sidescan_image_pbox.Height));

        }
    }
}
