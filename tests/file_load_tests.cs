/*
 * Loads synthetic XTF files through sidescan_misc.handle_file_load and checks the chosen view, the
 * bitmap size, where samples land and the stats. It also drives read_xtf record by record to
 * confirm the layout the test writer produces, reading in file order: file header, channel
 * headers, then magic, ping header, and for each channel a channel header with its samples. The
 * loader and readers leave their results in static fields such as xtf_fileheader, xtf_ping_header
 * and sidescan_info. That shared state is why the assembly attribute below turns off parallel
 * running for every test class in the assembly.
 */
using System.Collections.Generic;
using System.IO;
using ss_viewer_sharp;
using SidescanViewer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    public class file_load_tests
    {
        public file_load_tests()
        {
            viewer_window.build();
        }

        /// <summary>
        /// Channel types 1 and 2 give port and starboard. Every sample is 40 except the one at
        /// bright_ping, starboard, bright_index, which is 250.
        /// </summary>
        public static string two_channel_file(string name, int pings, int samples, int bright_ping, int bright_index)
        {
            // Port is type 1 and starboard type 2; one bright starboard sample on a level floor.
            return xtf_test_file.write(name, new byte[] { 1, 2 }, pings, samples,
                (p, c, i) => (p == bright_ping && c == 1 && i == bright_index) ? 250 : 40);
        }

        [Fact]
        public void open_two_channel_file_draws_port_and_starboard_rows()
        {
            string file = two_channel_file("two_channel.xtf", 50, 100, 10, 30);

            Assert.True(sidescan_misc.handle_file_load(file, false, false));

            // Two side channels choose the side-by-side view, so the bitmap is 2 * 100 = 200
            // columns wide with one row a ping.
            Assert.Equal(ss_defines.XTF_DOBOTH, sidescan_misc.xtf_channel_view);
            Assert.Equal(200, sidescan_draw_image.main_bitmap.Width);
            Assert.Equal(50, sidescan_draw_image.main_bitmap.Height);
            Assert.Equal(50, sidescan_info.pings);
            Assert.Contains("Pings: 50", sidescan_misc.file_info_text.Text);
            Assert.Contains("Samples: 200", sidescan_misc.file_info_text.Text);
            // Ping 10 is row 39 (rows fill bottom-up); starboard starts at the centre column.
            Assert.Equal(255, sidescan_draw_image.main_bitmap.GetPixel(130, 39).R);
            Assert.Equal(0, sidescan_draw_image.main_bitmap.GetPixel(129, 39).R);
            // The bottom pick: altitude 20 of slant range 100 over 100 samples.
            Assert.Equal(20, sidescan_misc.bottom_pick_array[0]);
        }

        [Fact]
        public void open_single_channel_file_lays_pings_across()
        {
            // Channel type 0 is the single sidescan channel; ping 5 carries one bright sample at
            // index 60.
            string file = xtf_test_file.write("single_channel.xtf", new byte[] { 0 }, 30, 80,
                (p, c, i) => (p == 5 && i == 60) ? 250 : 40);

            Assert.True(sidescan_misc.handle_file_load(file, false, false));

            // XTF_SSPLOT turns the layout: one column a ping (30) and one row a sample (80).
            Assert.Equal(ss_defines.XTF_SSPLOT, sidescan_misc.xtf_channel_view);
            Assert.Equal(30, sidescan_draw_image.main_bitmap.Width);
            Assert.Equal(80, sidescan_draw_image.main_bitmap.Height);
            // Ping 5 lands in column 30 - 1 - 5 = 24, so pings fill from the right, while sample
            // 60 lands in row 60.
            Assert.Equal(255, sidescan_draw_image.main_bitmap.GetPixel(24, 60).R);
            // The view covers the bitmap and no more.
            Assert.Equal(80, sidescan_draw_image.zoom_box_y2);
        }

        [Fact]
        public void stats_pass_ranges_start_from_the_first_ping()
        {
            // The stats pass is called without a load, so the date in the static ping header and
            // the view are set by hand.
            xtf_ping_header.Year = 2024;
            xtf_ping_header.Month = 5;
            xtf_ping_header.Day = 17;
            sidescan_misc.xtf_channel_view = ss_defines.XTF_SSPLOT;

            // The first ping's first sample seeds the amplitude range; a later, shorter ping
            // lowers samples_min and leaves samples_max.
            sidescan_misc.update_xtf_stats(0, 100, new List<int> { 30, 50, 40 }, new List<int> { 60 });
            sidescan_misc.update_xtf_stats(1, 60, new List<int>(), new List<int> { 45 });

            Assert.Equal(new[] { 30, 60, 60, 100 }, new[] { sidescan_info.amp_min, sidescan_info.amp_max,
                                                           sidescan_info.samples_min, sidescan_info.samples_max });
        }

        [Fact]
        public void written_xtf_reads_back()
        {
            // Each value is p * 100 + c * 20 + i, so port index 15 of ping 0 reads 15 and
            // starboard index 0 reads 20.
            string file = xtf_test_file.write("round_trip.xtf", new byte[] { 1, 2 }, 2, 16, (p, c, i) => p * 100 + c * 20 + i);
            read_xtf reader = new read_xtf();
            using (BinaryReader br = new BinaryReader(File.OpenRead(file)))
            {
                Assert.True(reader.read_xtf_file_header(br));
                Assert.True(reader.read_xtf_channel_headers(br));
                Assert.Equal(2, xtf_fileheader.NumberOfSonarChannels);
                Assert.Equal(2, xtf_fileheader.TypeOfChannel[1]);
                // The file header and channel headers end together at byte 1024, where the first
                // record starts.
                Assert.Equal(1024, br.BaseStream.Position);

                // record_type starts at 255, so the check shows that read_xtf_check_magic set it.
                byte record_type = 255;
                Assert.True(reader.read_xtf_check_magic(br, ref record_type));
                Assert.Equal(xtf_defines.XTF_HEADER_SONAR, record_type);
                reader.read_xtf_ping_header(br);
                Assert.Equal(20f, xtf_ping_header.SensorPrimaryAltitude);
                // A record is the 256-byte ping header plus, per channel, a 64-byte channel header
                // and 16 one-byte samples: 256 + 2 * 80 = 416.
                Assert.Equal(256u + 2 * (64 + 16), xtf_ping_header.NumBytesThisRecord);
                reader.read_xtf_ping_channel_header(br);
                Assert.Equal(16u, xtf_ping_channel_header.NumSamples);
                int[] data = new int[16];
                reader.read_xtf_ping_data(br, 16, 1, ref data);
                Assert.Equal(15, data[15]);
                // The starboard channel header and samples follow the port samples directly within
                // the same record.
                reader.read_xtf_ping_channel_header(br);
                reader.read_xtf_ping_data(br, 16, 1, ref data);
                Assert.Equal(20, data[0]);

                // The next record begins straight after; pings are numbered from 0, so the second
                // one reads 1.
                Assert.True(reader.read_xtf_check_magic(br, ref record_type));
                reader.read_xtf_ping_header(br);
                Assert.Equal(1u, xtf_ping_header.PingNumber);
            }
        }

        [Fact]
        public void file_header_of_other_files_is_refused()
        {
            // Two files that are not XTF: a short text file and 2048 zero bytes.
            string short_file = Path.Combine(xtf_test_file.folder, "short.txt");
            File.WriteAllText(short_file, "not a sonar file");
            string long_file = Path.Combine(xtf_test_file.folder, "long.bin");
            File.WriteAllBytes(long_file, new byte[2048]);
            read_xtf reader = new read_xtf();

            using (BinaryReader br = new BinaryReader(File.OpenRead(short_file)))
            {
                Assert.False(reader.read_xtf_file_header(br));
            }
            using (BinaryReader br = new BinaryReader(File.OpenRead(long_file)))
            {
                Assert.False(reader.read_xtf_file_header(br));
                // The zero-filled file is refused after 256 bytes have been read from it.
                Assert.Equal(256, br.BaseStream.Position);
            }
        }
    }
}
