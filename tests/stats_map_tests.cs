/*
 * Round-trips the saved files: a recording's .inf stats held in sidescan_info, and a map
 * description with its grid array held in sidescan_map. Both classes keep everything in static
 * fields. Each check therefore sets fields, writes, clears some, reads back and compares. The
 * stats calls take the recording's path and derive the .inf name from it. Reading the map
 * description fills array_filename, which then points read_map_data at the grid file.
 */
using System;
using System.IO;
using SidescanViewer;
using Xunit;

namespace tests
{
    public class stats_map_tests
    {
        [Fact]
        public void stats_file_round_trip_beside_the_recording()
        {
            // The name has two dots, and only the last extension is replaced, giving
            // survey.line1.inf.
            string recording = Path.Combine(xtf_test_file.folder, "survey.line1.xtf");
            sidescan_info.filename = recording;
            sidescan_info.bytes_per_sample = 2;
            sidescan_info.pings = 1234;
            sidescan_info.nav_units = 4;
            sidescan_info.samples = 500;
            sidescan_info.samples_min = 900;
            sidescan_info.samples_max = 1000;
            sidescan_info.range_min = 49.5;
            sidescan_info.range_max = 75.25;
            sidescan_info.amp_min = -20;
            sidescan_info.amp_max = 4095;
            sidescan_info.min_latitude = 41.5;
            sidescan_info.max_latitude = 41.75;
            sidescan_info.min_longitude = -70.25;
            sidescan_info.max_longitude = -70.125;
            // The 500 ms on time_start shows that fractions of a second are dropped on the way
            // back.
            sidescan_info.time_start = new DateTime(2024, 5, 17, 10, 0, 0, 500);
            sidescan_info.time_stop = new DateTime(2024, 5, 17, 11, 30, 15);

            Assert.True(sidescan_info.write_file_stats(recording));
            Assert.True(File.Exists(Path.Combine(xtf_test_file.folder, "survey.line1.inf")));

            // Two fields are cleared after writing, so the read has to restore them.
            sidescan_info.pings = 0;
            sidescan_info.amp_max = 0;
            Assert.True(sidescan_info.read_file_stats(recording));

            Assert.Equal(recording, sidescan_info.filename);
            Assert.Equal(new[] { 2, 1234, 4, 900, 1000, -20, 4095 },
                new[] { (int)sidescan_info.bytes_per_sample, sidescan_info.pings, (int)sidescan_info.nav_units,
                        sidescan_info.samples_min, sidescan_info.samples_max, sidescan_info.amp_min, sidescan_info.amp_max });
            Assert.Equal(new[] { 49.5, 75.25, 41.5, 41.75, -70.25, -70.125 },
                new[] { sidescan_info.range_min, sidescan_info.range_max, sidescan_info.min_latitude,
                        sidescan_info.max_latitude, sidescan_info.min_longitude, sidescan_info.max_longitude });
            // Times come back in whole seconds; samples is not saved.
            Assert.Equal(new DateTime(2024, 5, 17, 10, 0, 0), sidescan_info.time_start);
            Assert.Equal(new DateTime(2024, 5, 17, 11, 30, 15), sidescan_info.time_stop);
            // samples held 500 before the read and comes back 0, so reading resets it rather than
            // leaving it.
            Assert.Equal(0, sidescan_info.samples);
        }

        [Fact]
        public void stats_of_a_recording_with_no_stats_file_are_defaults()
        {
            // pings is set to 99 first, so the reset to the default 0 can be seen.
            sidescan_info.pings = 99;
            Assert.False(sidescan_info.read_file_stats(Path.Combine(xtf_test_file.folder, "never_seen.xtf")));
            // A failed read still resets the fields: pings 0, amp_min 0, amp_max 1, nav_units 3,
            // and a null filename.
            Assert.Equal(new[] { 0, 0, 1, 3 }, new[] { sidescan_info.pings, sidescan_info.amp_min, sidescan_info.amp_max, (int)sidescan_info.nav_units });
            Assert.Null(sidescan_info.filename);

            // Stats with no name read back; stats that cannot be written say so.
            string unnamed = Path.Combine(xtf_test_file.folder, "unnamed.xtf");
            // filename is null after the failed read, yet the write and read both still succeed.
            Assert.True(sidescan_info.write_file_stats(unnamed));
            Assert.True(sidescan_info.read_file_stats(unnamed));
            // A path inside a folder that does not exist makes write_file_stats return false.
            Assert.False(sidescan_info.write_file_stats(Path.Combine(xtf_test_file.folder, "no_such_folder", "survey.xtf")));
        }

        [Fact]
        public void map_and_array_files_round_trip()
        {
            string name = Path.Combine(xtf_test_file.folder, "grid.xtf");
            // A missing .map reads false and leaves the defaults.
            Assert.False(sidescan_map.read_sonar_map(name));
            // The defaults put amp_max at -1, below amp_min at 255, and use -9999 as the null
            // value.
            Assert.Equal(new short[] { -1, 255, -9999 }, new[] { sidescan_map.amp_max, sidescan_map.amp_min, sidescan_map.null_val });

            sidescan_map.xtf_name = name;
            sidescan_map.cols = 3;
            sidescan_map.rows = 2;
            sidescan_map.resolution = 0.5;
            sidescan_map.north = 4600010.5;
            sidescan_map.slant_correct = true;
            // The grid is indexed column first, [cols, rows], and its -9999 cell equals null_val.
            short[,] grid = new short[3, 2] { { 10, 400 }, { -9999, 20 }, { 300, 15 } };
            Assert.True(sidescan_map.write_map_data(name, grid));
            Assert.True(sidescan_map.write_sonar_map(name, grid));
            // The null cell is written but kept out of the amplitude range.
            Assert.Equal(new short[] { 400, 10 }, new[] { sidescan_map.amp_max, sidescan_map.amp_min });

            // rows and cols are zeroed, so only the read can bring back 3 and 2.
            sidescan_map.rows = sidescan_map.cols = 0;
            Assert.True(sidescan_map.read_sonar_map(name));
            Assert.Equal(new[] { 3, 2 }, new[] { sidescan_map.cols, sidescan_map.rows });
            Assert.Equal(new short[] { 400, 10 }, new[] { sidescan_map.amp_max, sidescan_map.amp_min });
            Assert.Equal(new[] { 0.5, 4600010.5 }, new[] { sidescan_map.resolution, sidescan_map.north });
            Assert.True(sidescan_map.slant_correct);
            // The read gives the array file as grid.arr, beside the .xtf name.
            Assert.Equal(Path.Combine(xtf_test_file.folder, "grid.arr"), sidescan_map.array_filename);

            short[,] read_back = new short[3, 2];
            // read_map_data fills an array that the caller has sized from cols and rows.
            Assert.True(sidescan_map.read_map_data(sidescan_map.array_filename, ref read_back));
            Assert.Equal(grid, read_back);

            // A description written before its grid, naming no recording, reads back too.
            string bare = Path.Combine(xtf_test_file.folder, "bare.xtf");
            // Both names are cleared before the second description is written.
            sidescan_map.xtf_name = sidescan_map.array_filename = null;
            Assert.True(sidescan_map.write_sonar_map(bare, grid));
            Assert.True(sidescan_map.read_sonar_map(bare));
            Assert.Equal(new[] { 3, 2 }, new[] { sidescan_map.cols, sidescan_map.rows });
        }
    }
}
