/*
 * Checks the viewer's zoom box, panning, coordinate conversion, palette building and ping loading
 * against recordings written by xtf_test_file. All of these work through static members of
 * sidescan_draw_image, sidescan_drawing and sidescan_misc. Each test therefore sets the box or
 * flags it depends on, and puts gamma and equalize back after changing them. xUnit makes a new
 * instance for each test, so the constructor reloads the 400-ping file every time, while
 * load_pings_reads_a_later_window swaps in its own recording and bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ss_viewer_sharp;
using SidescanViewer;
using Xunit;

namespace tests
{
    public class view_tests
    {
        // A 200 by 400 bitmap: 100 samples a side, 400 pings.
        public view_tests()
        {
            // The window is created only on the first call, so its controls are shared by every
            // test while the file below is reloaded for each one.
            viewer_window.build();
            // Each ping has two channels of 100 samples: sample 0 is 0, sample 1 is 255 and the
            // other 98 run from 120 to 130 through i % 11, the spread the equalize check relies
            // on.
            string file = xtf_test_file.write("view.xtf", new byte[] { 1, 2 }, 400, 100,
                (p, c, i) => i == 0 ? 0 : i == 1 ? 255 : 120 + i % 11);
            Assert.True(sidescan_misc.handle_file_load(file, false, false));
        }

        /// <summary>
        /// Sets the corners directly, without the clamping that resize_zoom_box and
        /// update_zoom_region apply, so a test starts from an exact box.
        /// </summary>
        static void set_box(int x1, int y1, int x2, int y2)
        {
            sidescan_draw_image.zoom_box_x1 = x1;
            sidescan_draw_image.zoom_box_y1 = y1;
            sidescan_draw_image.zoom_box_x2 = x2;
            sidescan_draw_image.zoom_box_y2 = y2;
        }

        /// <summary>
        /// Compares all four corners as one array so a failure shows the whole box at once.
        /// </summary>
        static void assert_box(int x1, int y1, int x2, int y2)
        {
            Assert.Equal(new[] { x1, y1, x2, y2 }, new[] { sidescan_draw_image.zoom_box_x1, sidescan_draw_image.zoom_box_y1,
                                                           sidescan_draw_image.zoom_box_x2, sidescan_draw_image.zoom_box_y2 });
        }

        /// <summary>
        /// Reads the byte at column x of row y of an 8-bit indexed bitmap; the offset uses Stride
        /// because rows may be padded past Width, and the bitmap is unlocked before returning.
        /// </summary>
        public static byte pixel(Bitmap bitmap, int x, int y)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            byte value = Marshal.ReadByte(data.Scan0, y * data.Stride + x);
            bitmap.UnlockBits(data);
            return value;
        }

        [Fact]
        public void zoom_box_rules()
        {
            // Zoom out near the right edge: the far side is trimmed, not shifted.
            set_box(150, 100, 200, 200);
            // The 50 by 100 box centred on (175, 150) doubles to 100 by 200, giving 125 to 225
            // across and 50 to 250 down; only the right side is cut back to 200.
            sidescan_draw_image.resize_zoom_box(2);
            assert_box(125, 50, 200, 250);
            // Zoom in about the centre, down to 20 a side.
            set_box(0, 0, 30, 400);
            // Halving 30 gives 15, below the 20 minimum, so the width becomes 20 about centre 15
            // (5 to 25); the height 400 halves to 200 about 200 (100 to 300).
            sidescan_draw_image.resize_zoom_box(0.5);
            assert_box(5, 100, 25, 300);

            // Corners in any order; a box past the bottom moves back inside, keeping its size.
            sidescan_draw_image.update_zoom_region(120, 450, 20, 350);
            // Sorted, the corners give 20 to 120 across and 350 to 450 down; the 100-high box is
            // moved up so it ends at 400.
            assert_box(20, 300, 120, 400);
            sidescan_draw_image.update_zoom_region(-10, 0, 40, 50);
            // The box from -10 to 40 keeps its width of 50 and moves right to start at 0.
            assert_box(0, 0, 50, 50);

            // A drag that ends above and left of where it began.
            int w = sidescan_draw_image.sidescan_image_pbox.Width;
            int h = sidescan_draw_image.sidescan_image_pbox.Height;
            sidescan_draw_image.zoom_on = true;
            set_box(-1, 0, -1, 0);
            sidescan_draw_image.do_draw_zoom_box(w / 2, h / 2);
            sidescan_draw_image.do_finish_zoom_box(w / 4, h / 4, 2);
            Assert.False(sidescan_draw_image.zoom_on);
            // With the whole 200 by 400 bitmap in view, half the view maps to (100, 200) and a
            // quarter to (50, 100); the ranges allow one pixel of rounding.
            Assert.InRange(sidescan_draw_image.zoom_box_x1, 49, 50);
            Assert.InRange(sidescan_draw_image.zoom_box_x2, 99, 100);
            Assert.InRange(sidescan_draw_image.zoom_box_y1, 99, 100);
            Assert.InRange(sidescan_draw_image.zoom_box_y2, 199, 200);

            // A click zooms in about the point: a box of half the bitmap's size.
            sidescan_draw_image.zoom_on = true;
            sidescan_draw_image.zoom_box_width = 200;
            sidescan_draw_image.zoom_box_height = 400;
            set_box(-1, 0, -1, 0);
            // Factor 2 halves the 200 by 400 size set above to 100 by 200 about (100, 200), so x1
            // lands near 50.
            sidescan_draw_image.do_finish_zoom_box(w / 2, h / 2, 2);
            Assert.Equal(100, sidescan_draw_image.zoom_box_x2 - sidescan_draw_image.zoom_box_x1);
            Assert.Equal(200, sidescan_draw_image.zoom_box_y2 - sidescan_draw_image.zoom_box_y1);
            Assert.InRange(sidescan_draw_image.zoom_box_x1, 49, 50);
        }

        [Fact]
        public void pan_steps_stop_at_the_edges()
        {
            set_box(0, 10, 100, 110);
            // Panning up from y 10 stops at 0; the following down step moves the 100-high box by
            // 90.
            sidescan_draw_image.do_pan_up();
            assert_box(0, 0, 100, 100);
            sidescan_draw_image.do_pan_down();
            assert_box(0, 90, 100, 190);
            sidescan_draw_image.do_pan_right();
            // The first step right reaches 90 and the second would reach 180, so it stops at 100,
            // with the box's right side on the bitmap's 200.
            sidescan_draw_image.do_pan_right();
            assert_box(100, 90, 200, 190);

            // A drag moves the box by the bitmap pixels given, inside the bitmap.
            sidescan_misc.pan_image = new Bitmap(sidescan_draw_image.sidescan_image_pbox.BackgroundImage);
            // From (100, 90), a move of 30 across and -100 down would give (130, -10); both are
            // held inside the bitmap, so x stays 100 and y becomes 0.
            sidescan_draw_image.draw_pan(30, -100, 0, 0, 5, 5);
            sidescan_draw_image.do_pan(5, 5);
            assert_box(100, 0, 200, 100);
            // do_pan clears pan_image once the move is made.
            Assert.Null(sidescan_misc.pan_image);
        }

        [Fact]
        public void view_pixels_convert_to_bitmap_coordinates()
        {
            int w = sidescan_draw_image.sidescan_image_pbox.Width;
            int h = sidescan_draw_image.sidescan_image_pbox.Height;
            int x = 0, y = 0;
            set_box(50, 100, 150, 300);

            // The view shows the box 50 to 150 by 100 to 300, so the view's corners map onto the
            // box's corners.
            sidescan_drawing.zoom_pixel_to_bitmap_coord(0, 0, ref x, ref y);
            Assert.Equal(new[] { 50, 100 }, new[] { x, y });
            sidescan_drawing.zoom_pixel_to_bitmap_coord(w, h, ref x, ref y);
            Assert.Equal(new[] { 150, 300 }, new[] { x, y });
            // The reverse conversion puts bitmap point (150, 100), the box's top-right, at the
            // view's top-right.
            sidescan_drawing.bitmap_coord_to_zoom_pixel(150, 100, ref x, ref y);
            Assert.Equal(new[] { w, 0 }, new[] { x, y });

            // The thumbnail and the zoom box mode show the whole bitmap.
            sidescan_drawing.thumb_pixel_to_bitmap_coord(sidescan_draw_image.sidescan_thumb_pbox.Width, 0, ref x, ref y);
            // The thumbnail's right edge maps to bitmap x 200 and the full view's bottom to y 400,
            // whatever the zoom box is.
            Assert.Equal(new[] { 200, 0 }, new[] { x, y });
            sidescan_drawing.full_pixel_to_bitmap_coord(0, h, ref x, ref y);
            Assert.Equal(new[] { 0, 400 }, new[] { x, y });
        }

        [Fact]
        public void palette_follows_invert_gamma_and_equalize()
        {
            Color[] table = sidescan_drawing.ss_color_table;
            Color[] entries = sidescan_draw_image.main_bitmap.Palette.Entries;
            // Before any change, palette entry 120 is the grey 120.
            Assert.Equal(120, entries[120].R);

            // Passing true inverts the table, swapping the black and white ends.
            sidescan_drawing.make_color_pallete(table, true);
            entries = sidescan_draw_image.main_bitmap.Palette.Entries;
            Assert.Equal(255, entries[0].R);
            Assert.Equal(0, entries[255].R);

            sidescan_drawing.ss_color_gamma = 2.0;
            sidescan_drawing.make_color_pallete(table, false);
            // The range fits 255 × (128/255)^(1/2) ≈ 181; gamma is set back to 1 right away so
            // later checks and other tests see the plain curve.
            Assert.InRange(sidescan_draw_image.main_bitmap.Palette.Entries[128].R, 175, 185);
            sidescan_drawing.ss_color_gamma = 1.0;

            // Almost every pixel lies between 120 and 130: equalized, that band spans the greys.
            sidescan_drawing.ss_color_equalize = true;
            sidescan_drawing.make_color_pallete(table, false);
            // Equalize is static, so it is cleared at once to keep it from carrying into other
            // tests.
            sidescan_drawing.ss_color_equalize = false;
            entries = sidescan_draw_image.main_bitmap.Palette.Entries;
            Assert.InRange(entries[120].R, 0, 40);
            Assert.InRange(entries[130].R, 230, 255);
        }

        [Fact]
        public void load_pings_reads_a_later_window()
        {
            // One hundred more pings than a screen holds are written, so a window starting at ping
            // 100 still fills the display.
            int display = ss_viewer_sharp.Properties.Settings.Default.Display_Pings;
            // Only channel 1 has bright samples, index 3 at ping 150 and index 5 at ping 50; every
            // other sample is 40.
            string file = xtf_test_file.write("long.xtf", new byte[] { 1, 2 }, display + 100, 10,
                (p, c, i) => (c == 1 && ((p == 150 && i == 3) || (p == 50 && i == 5))) ? 250 : 40);

            sidescan_misc.init_sidescan_info();
            Assert.True(sidescan_misc.read_xtf_file(file, ss_defines.LOAD_STATS, 0));
            // After LOAD_STATS the displayed ping count equals the display setting, although the
            // file holds more pings.
            Assert.Equal(display, sidescan_info.pings_displayed);
            // A fresh bitmap 20 wide, 10 samples for each of two channels, replaces the one loaded
            // in the constructor.
            sidescan_draw_image.main_bitmap = new Bitmap(20, display, PixelFormat.Format8bppIndexed);

            // As the chooser sets them for a first ping of 100.
            sidescan_draw_image.start_ping = 100;
            sidescan_draw_image.stop_ping = 100 + sidescan_info.pings_displayed;
            Assert.True(sidescan_misc.read_xtf_file(file, ss_defines.LOAD_PINGS, 0));

            // Ping 150 is the 51st row from the bottom; ping 50 is not in the window.
            Bitmap bitmap = sidescan_draw_image.main_bitmap;
            // Ping 150 is 50 pings after the start of 100; counting up from the bottom row,
            // display - 1, gives display - 51, and column 13 holds channel 1's sample 3, read back
            // as 255.
            Assert.Equal(255, pixel(bitmap, 13, display - 51));
            // Column 15 is channel 1's sample 5, bright only at ping 50, which is before the
            // window, so every row stays 0.
            for (int y = 0; y < display; y++) Assert.Equal(0, pixel(bitmap, 15, y));
        }
    }
}
