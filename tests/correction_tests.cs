/*
 * Checks the slant-range and beam-pattern corrections, both end to end and piece by piece. Whole
 * runs write synthetic XTF files with xtf_test_file.write, load them with
 * sidescan_misc.handle_file_load and judge pixels of sidescan_draw_image.main_bitmap. The gain and
 * slant routines are also fed hand-built rows. The beam checks keep one order: load the file, run
 * read_xtf_file with LOAD_BEAM to write a .beam file beside it, then load again with the third
 * flag set. Geometry sits in static header fields such as xtf_ping_header.SensorPrimaryAltitude,
 * and stack_amplitudes keeps its sums for compute_beam_pattern, so each check sets these before
 * calling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ss_viewer_sharp;
using SidescanViewer;
using Xunit;

namespace tests
{
    public class correction_tests
    {
        /// <summary>
        /// xUnit constructs the class anew for each check, so the window setup runs before every
        /// one of them.
        /// </summary>
        public correction_tests()
        {
            viewer_window.build();
        }

        // Echo strength falls across the swath: 250 beside the track down to 52 at the far edge.
        static string falling_file()
        {
            // Two channels of 250 pings with 100 samples each. Port samples are stored far edge
            // first, so 99 - i mirrors them: port index 0 and starboard index 99 both give 250 -
            // 198 = 52. The 250 pings make the blocks 0-99, 100-199 and 200-249 for the .beam
            // pass.
            return xtf_test_file.write("falling.xtf", new byte[] { 1, 2 }, 250, 100,
                (p, c, i) => 250 - 2 * (c == 0 ? 99 - i : i));
        }

        /// <summary>
        /// Returns max minus min of the pixels from first_x to last_x inclusive on one bitmap row.
        /// min starts at 255 and max at 0, so the first pixel sets both, and a row of equal values
        /// gives 0.
        /// </summary>
        static int row_spread(int row, int first_x, int last_x)
        {
            int min = 255, max = 0;
            for (int x = first_x; x <= last_x; x++)
            {
                int v = view_tests.pixel(sidescan_draw_image.main_bitmap, x, row);
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            return max - min;
        }

        // Writes the stacked sums as one block of gains and reads it back; header gets the
        // block's first ping, last ping and bin count.
        static List<double> block_gains(int ping_start, int ping_end, int[] header)
        {
            // compute_beam_pattern writes text, so a MemoryStream takes the place of the .beam
            // file and is read straight back.
            MemoryStream memory = new MemoryStream();
            StreamWriter sw = new StreamWriter(memory);
            sidescan_cal_beam.compute_beam_pattern(0.0, ping_start, ping_end, sw);
            // The flush pushes the writer's buffered text into the stream, and the rewind lets the
            // reader start at the block header; without both, the reader would find nothing to
            // read.
            sw.Flush();
            memory.Position = 0;
            StreamReader rd = new StreamReader(memory);
            List<double> gains = new List<double>();
            // The header line is read first, and its bin count then tells read_beam_par how many
            // gains follow.
            sidescan_cal_beam.read_beam_par_info(rd, ref header[0], ref header[1], ref header[2]);
            sidescan_cal_beam.read_beam_par(rd, header[2], ref gains);
            return gains;
        }

        /// <summary>
        /// Samples within 20 of the track read 10 and the rest read 200. With the second load flag
        /// set, every one of the 200 columns of row 5 must read 255, so no water-column value
        /// survives in the drawn row.
        /// </summary>
        [Fact]
        public void slant_correct_removes_the_water_column()
        {
            // Altitude 20 of slant range 100: the first 20 samples a side are water.
            string file = xtf_test_file.write("water.xtf", new byte[] { 1, 2 }, 20, 100,
                (p, c, i) => (c == 0 ? 99 - i : i) < 20 ? 10 : 200);

            Assert.True(sidescan_misc.handle_file_load(file, true, false));

            for (int x = 0; x < 200; x++) Assert.Equal(255, view_tests.pixel(sidescan_draw_image.main_bitmap, x, 5));
        }

        [Fact]
        public void calculate_beam_pattern_writes_a_gain_set_a_block()
        {
            string file = falling_file();
            // The file is loaded once before the LOAD_BEAM pass, the same order the other beam
            // checks keep.
            Assert.True(sidescan_misc.handle_file_load(file, false, false));

            Assert.True(sidescan_misc.read_xtf_file(file, ss_defines.LOAD_BEAM, ss_defines.BEAM_BLOCK_PINGS));

            // The .beam file sits beside the recording, with only the extension changed.
            string beam_file = Path.ChangeExtension(file, ".beam");
            List<string> headers = new List<string>();
            foreach (string line in File.ReadAllLines(beam_file))
            {
                // Only lines starting with # are block headers, and the first four space-separated
                // fields are kept, dropping anything after the bin count.
                if (line.StartsWith("#")) headers.Add(string.Join(" ", line.Split(' '), 0, 4));
            }
            // 250 pings split into two full blocks of 100 and a last block of 200-249, each with
            // 360 bins; the stop ping is inclusive.
            Assert.Equal(new[] { "#Ping 0 99 360", "#Ping 100 199 360", "#Ping 200 249 360" }, headers);

            int start = 0, stop = 0, bins = 0;
            List<double> gains = new List<double>();
            using (StreamReader rd = new StreamReader(beam_file))
            {
                sidescan_cal_beam.read_beam_par_info(rd, ref start, ref stop, ref bins);
                sidescan_cal_beam.read_beam_par(rd, bins, ref gains);
            }
            // Starboard samples 50 and 95 fall in bins 316 and 336; weaker echoes get more gain.
            Assert.True(gains[336] > gains[316]);
            Assert.True(gains[316] > 1.0);
            // gains[0] is 1.0, the same value calc_average_beam_par treats as marking an empty
            // bin.
            Assert.Equal(1.0, gains[0]);
        }

        [Fact]
        public void beam_correct_flattens_the_rows()
        {
            string file = falling_file();
            Assert.True(sidescan_misc.handle_file_load(file, false, false));
            // Measures the spread of the outer half of starboard, columns 150-199 of row 120,
            // before any correction; the falling echoes make it wide.
            int plain = row_spread(120, 150, 199);
            // Writes falling.beam, which the next load reads back through its third flag.
            Assert.True(sidescan_misc.read_xtf_file(file, ss_defines.LOAD_BEAM, ss_defines.BEAM_BLOCK_PINGS));

            Assert.True(sidescan_misc.handle_file_load(file, false, true));

            int corrected = row_spread(120, 150, 199);
            // The corrected spread must fall below a quarter of the plain one; the message shows
            // both values when it does not.
            Assert.True(corrected * 4 < plain, corrected + " against " + plain);
        }

        [Fact]
        public void beam_bins_gains_and_interpolation()
        {
            // One metre a sample at altitude 10: sample 10 a side lies at 45 degrees.
            xtf_ping_header.SensorPrimaryAltitude = 10;
            // Geometry is set straight into the static header fields, with no file involved.
            xtf_ping_channel_header.SlantRange = (float)Math.Sqrt(500);
            List<int> port = new List<int>();
            List<int> stbd = new List<int>();
            for (int i = 0; i < 20; i++)
            {
                port.Add(i == 10 ? 160 : 80);
                stbd.Add(i == 10 ? 160 : 80);
            }
            // Twenty samples a side, all 80 except sample 10 at 160, are stacked once as a single
            // ping.
            sidescan_cal_beam.stack_amplitudes(port, stbd, 20);
            int[] header = new int[3];
            // Pings 5 to 9 serve only as the range written to the block header, and they come back
            // unchanged along with 360 bins.
            List<double> gains = block_gains(5, 9, header);
            Assert.Equal(new[] { 5, 9, 360 }, header);
            // Each side's mean of bin averages is 84: port 45 degrees is bin 90, starboard bin 270.
            Assert.Equal(0.525, gains[90], 6);
            Assert.Equal(0.525, gains[270], 6);
            Assert.Equal(1.05, gains[180], 6);
            Assert.Equal(1.0, gains[0]);

            // Halfway from start to stop, each gain is halfway between the sets, but where one set
            // holds the empty-bin marker the other is taken.
            List<double> average = new List<double>();
            // Ping 150 lies halfway from 100 to 200. Bin 0 averages 2 and 4 to 3. Bin 1 takes 5
            // because the first set holds 1, the empty marker. Bin 2 takes 3 because the second
            // set holds 1.
            sidescan_cal_beam.calc_average_beam_par(ref average, new List<double> { 2, 1, 3 }, new List<double> { 4, 5, 1 }, 150, 100, 200, 3);
            Assert.Equal(new List<double> { 3, 5, 3 }, average);

            // With the sonar just above the floor, the far starboard samples, near 90 degrees,
            // still fall in the last bin.
            xtf_ping_header.SensorPrimaryAltitude = 0.1f;
            xtf_ping_channel_header.SlantRange = 100;
            List<int> side = new List<int>();
            for (int i = 0; i < 100; i++) side.Add(50 + i);
            sidescan_cal_beam.stack_amplitudes(side, side, 100);
            // Samples rise from 50 to 149, so the far starboard ones are the brightest. A gain
            // below 1 in bin 359 shows they were binned there, since an unfilled bin would keep
            // 1.0.
            Assert.True(block_gains(0, 0, header)[359] < 1.0);
        }

        [Fact]
        public void beam_file_blocks_apply_to_their_pings()
        {
            // Three blocks of 100 pings whose gains are 2, 3 and 4 across the swath.
            StringBuilder text = new StringBuilder();
            for (int block = 0; block < 3; block++)
            {
                text.AppendLine("#Ping " + block * 100 + " " + (block * 100 + 99) + " 360 0 0");
                for (int bc = 0; bc < 360; bc++) text.AppendLine(bc + " " + (block + 2));
            }
            // One reader serves every call below, and the pings come to it in rising order.
            StreamReader rd = new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text.ToString())));
            // Each pair is a ping and the gain its block must give. Ping 99 is the last of block
            // 0-99 and still gets 2, so the stop ping is inclusive.
            foreach (int[] ping_gain in new[] { new[] { 50, 2 }, new[] { 99, 2 }, new[] { 150, 3 }, new[] { 250, 4 } })
            {
                foreach (bool port in new[] { true, false })
                {
                    int[] data = { 100, 100 };
                    // Gains are flat across all 360 bins, so the bins the two samples fall in do
                    // not matter. Only the block chosen for the ping sets the result, on either
                    // side.
                    sidescan_cal_beam.apply_beam_calc2(ref data, port, rd, 2, 1.0, 10.0, ping_gain[0]);
                    // Both samples scale by the block gain, for example 100 * 4 = 400 at ping 250.
                    Assert.Equal(new[] { 100 * ping_gain[1], 100 * ping_gain[1] }, data);
                }
            }
        }

        [Fact]
        public void slant_variants_map_ground_cells()
        {
            // A 100-sample side with the bottom at sample 60; each sample holds its own index.
            List<int> row = new List<int>();
            for (int i = 0; i < 100; i++) row.Add(i);

            List<int> stbd = new List<int>(row);
            // On starboard, apply_slant_channel now starts the near end at 61, one past the bottom
            // sample, and leaves the far end at 99.
            slant_correct.apply_slant_channel(false, 60, 100, ref stbd);
            Assert.Equal(new[] { 61, 99 }, new[] { stbd[0], stbd[99] });
            List<int> port = new List<int>(row);
            slant_correct.apply_slant_channel(true, 60, 100, ref port);
            // On port, which is stored far edge first, the far end keeps 0 and the cell beside the
            // track takes 38.
            Assert.Equal(new[] { 0, 38 }, new[] { port[0], port[99] });

            int[] plus = row.ToArray();
            slant_correct.apply_slant_channel2(false, 60, 100, ref plus);
            // apply_slant_channel2 on starboard begins at 52 instead, with the far end again at
            // 99.
            Assert.Equal(new[] { 52, 99 }, new[] { plus[0], plus[99] });

            int[] forward = row.ToArray();
            slant_correct.apply_slant_channel3(false, 60, 100, ref forward);
            // apply_slant_channel3 fills cells 0 to 13 with sample 60 and moves to 61 at cell 14.
            Assert.Equal(new[] { 60, 60, 61 }, new[] { forward[0], forward[13], forward[14] });

            // Port mirrors starboard, down to a bottom at sample 0.
            int[] plus_port = row.ToArray();
            slant_correct.apply_slant_channel2(true, 0, 100, ref plus_port);
            // With the bottom at sample 0 there is no water column, and apply_slant_channel2
            // leaves a port row as it was.
            Assert.Equal(row.ToArray(), plus_port);
            int[] forward_port = row.ToArray();
            slant_correct.apply_slant_channel3(true, 0, 100, ref forward_port);
            // On port, the repeat in apply_slant_channel3 sits at the track end: index 98 repeats
            // 99, and index 97 drops to 98.
            Assert.Equal(new[] { 99, 99, 98 }, new[] { forward_port[99], forward_port[98], forward_port[97] });

            List<int> blank = new List<int>(row);
            slant_correct.apply_slant_channel5(true, 60, 100, ref blank);
            // apply_slant_channel5 sets the port cells past 38 to 0.
            Assert.Equal(new[] { 38, 0, 0 }, new[] { blank[38], blank[39], blank[99] });
            blank = new List<int>(row);
            slant_correct.apply_slant_channel5(false, 60, 100, ref blank);
            // On starboard, apply_slant_channel5 keeps sample 60 for cells 0 to 10 and reaches 61
            // at cell 11.
            Assert.Equal(new[] { 60, 60, 61 }, new[] { blank[0], blank[10], blank[11] });

            // Both sides in one row, mirrored about its centre.
            int[] both = new int[200];
            for (int i = 0; i < 200; i++) both[i] = i;
            slant_correct.apply_slant(60, 200, ref both);
            // Port ends at column 99 and starboard starts at 100, so columns 86 and 113 are each
            // 13 cells out. They take 39 = 99 - 60 and 160 = 100 + 60, and columns 85 and 114 step
            // one further out.
            Assert.Equal(new[] { 160, 161, 39, 38 }, new[] { both[113], both[114], both[86], both[85] });
        }
    }
}
