using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ss_viewer_sharp
{
    /// <summary>
    /// The palette of the 8-bit main bitmap, and the conversions between view pixels and bitmap
    /// coordinates. The main view shows the zoom box stretched over the control, except while a
    /// zoom box is drawn, when it shows the whole bitmap; the thumbnail always shows the whole
    /// bitmap.
    /// </summary>
    public static class sidescan_drawing
    {
        public static Color[] ss_color_table = make_grey_table();
        public static double ss_color_gamma = 1.0;
        public static bool ss_color_invert = false;
        public static bool ss_color_equalize = false;

        private static Color[] make_grey_table()
        {
            Color[] table = new Color[256];
            for (int i = 0; i < 256; i++)
            {
                table[i] = Color.FromArgb(i, i, i);
            }
            return table;
        }

        /// <summary>
        /// Pixel value v shows as color_table[v], after histogram equalization when
        /// ss_color_equalize is set and then the gamma: above 1 lightens, below 1 darkens. Invert
        /// reverses the result. Both views are redrawn with the new palette.
        /// </summary>
        public static void make_color_pallete(Color[] color_table, bool invert)
        {
            if (sidescan_draw_image.main_bitmap == null)
            {
                return;
            }

            double[] level = new double[256];
            for (int v = 0; v < 256; v++)
            {
                level[v] = v / 255.0;
            }

            if (ss_color_equalize)
            {
                // Each value moves to its place in the cumulative histogram, so a narrow band of
                // values spreads over the whole grey range.
                long[] histogram = bitmap_histogram(sidescan_draw_image.main_bitmap);
                long total = 0;
                long first = -1;
                long[] cumulative = new long[256];
                for (int v = 0; v < 256; v++)
                {
                    total += histogram[v];
                    cumulative[v] = total;
                    if (first < 0 && histogram[v] > 0)
                    {
                        first = histogram[v];
                    }
                }
                for (int v = 0; v < 256 && total > first; v++)
                {
                    level[v] = Math.Max(0.0, (double)(cumulative[v] - first) / (total - first));
                }
            }

            ColorPalette palette = sidescan_draw_image.main_bitmap.Palette;
            for (int v = 0; v < 256; v++)
            {
                int index = (int)Math.Round(255.0 * Math.Pow(level[v], 1.0 / ss_color_gamma));
                if (invert)
                {
                    index = 255 - index;
                }
                palette.Entries[v] = color_table[index];
            }
            sidescan_draw_image.main_bitmap.Palette = palette;

            sidescan_draw_image.expose_sidescan_image();
            sidescan_draw_image.expose_thumb_image();
        }

        private static long[] bitmap_histogram(Bitmap bitmap)
        {
            long[] histogram = new long[256];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            byte[] row = new byte[data.Stride];
            for (int y = 0; y < bitmap.Height; y++)
            {
                Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, data.Stride);
                for (int x = 0; x < bitmap.Width; x++)
                {
                    histogram[row[x]]++;
                }
            }
            bitmap.UnlockBits(data);
            return histogram;
        }

        public static void zoom_pixel_to_bitmap_coord(int x, int y, ref int out_x, ref int out_y)
        {
            out_x = sidescan_draw_image.zoom_box_x1 + (int)(x * (double)(sidescan_draw_image.zoom_box_x2 - sidescan_draw_image.zoom_box_x1) / sidescan_draw_image.sidescan_image_pbox.Width);
            out_y = sidescan_draw_image.zoom_box_y1 + (int)(y * (double)(sidescan_draw_image.zoom_box_y2 - sidescan_draw_image.zoom_box_y1) / sidescan_draw_image.sidescan_image_pbox.Height);
        }

        public static void bitmap_coord_to_zoom_pixel(int x, int y, ref int out_x, ref int out_y)
        {
            out_x = (int)((x - sidescan_draw_image.zoom_box_x1) * (double)sidescan_draw_image.sidescan_image_pbox.Width / (sidescan_draw_image.zoom_box_x2 - sidescan_draw_image.zoom_box_x1));
            out_y = (int)((y - sidescan_draw_image.zoom_box_y1) * (double)sidescan_draw_image.sidescan_image_pbox.Height / (sidescan_draw_image.zoom_box_y2 - sidescan_draw_image.zoom_box_y1));
        }

        public static void thumb_pixel_to_bitmap_coord(int x, int y, ref int out_x, ref int out_y)
        {
            out_x = (int)(x * (double)sidescan_draw_image.main_bitmap.Width / sidescan_draw_image.sidescan_thumb_pbox.Width);
            out_y = (int)(y * (double)sidescan_draw_image.main_bitmap.Height / sidescan_draw_image.sidescan_thumb_pbox.Height);
        }

        public static void full_pixel_to_bitmap_coord(int x, int y, ref int out_x, ref int out_y)
        {
            out_x = (int)(x * (double)sidescan_draw_image.main_bitmap.Width / sidescan_draw_image.sidescan_image_pbox.Width);
            out_y = (int)(y * (double)sidescan_draw_image.main_bitmap.Height / sidescan_draw_image.sidescan_image_pbox.Height);
        }
    }
}
