/*
 * Builds a complete XTF file by filling the shared xtf_fileheader, xtf_ping_header and
 * xtf_ping_channel_header and having write_xtf serialize them in order. That order is the file
 * header, then the channel headers, then for each ping a ping header followed, for each channel,
 * by a channel header and its samples. The caller's sample callback is asked once per sample, so a
 * test controls every value the viewer later reads. Each returned path lies in one temporary
 * folder made for the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SidescanViewer;

namespace tests
{
    /// <summary>
    /// Writes small XTF recordings with the project's own write_xtf: one sonar channel per entry
    /// of channel_types, one byte a sample, sample(ping, channel, index) giving each value.
    /// </summary>
    static class xtf_test_file
    {
        /// <summary>
        /// Created once, when the class is first used; the GUID in N format keeps runs apart, and
        /// files left there are not removed here.
        /// </summary>
        public static string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xtf_tests_" + Guid.NewGuid().ToString("N"))).FullName;

        public static string write(string name, byte[] channel_types, int pings, int samples,
                                   Func<int, int, int, int> sample, float altitude = 20, float slant_range = 100)
        {
            string path = Path.Combine(folder, name);
            write_xtf writer = new write_xtf();
            // FileMode.Create replaces any file of the same name, so view.xtf can be rewritten
            // before each test.
            using (BinaryWriter bw = new BinaryWriter(new FileStream(path, FileMode.Create)))
            {
                xtf_fileheader.FileFormat = xtf_defines.XTF_FMT;
                // Fixed-width text fields are padded with nulls to 8, 8, 16, 64 and 64 characters.
                xtf_fileheader.RecordingProgramName = "tests\0\0\0";
                xtf_fileheader.RecordingProgramVersion = "1.0\0\0\0\0\0";
                xtf_fileheader.SonarName = "test sonar".PadRight(16, '\0');
                xtf_fileheader.NoteString = new string('\0', 64);
                xtf_fileheader.ThisFileName = name.PadRight(64, '\0');
                xtf_fileheader.NavUnits = 3;
                xtf_fileheader.NumberOfSonarChannels = (ushort)channel_types.Length;
                xtf_fileheader.ProjectionType = new byte[12];
                xtf_fileheader.SpheriodType = new byte[10];
                // All six channel slots are filled; slots past channel_types get type 0, and all
                // six get one byte a sample.
                for (int c = 0; c < 6; c++)
                {
                    xtf_fileheader.TypeOfChannel[c] = c < channel_types.Length ? channel_types[c] : (byte)0;
                    xtf_fileheader.BytesPerSample[c] = 1;
                }
                writer.write_xtf_file_header(bw);
                writer.write_xtf_channel_headers(bw);

                for (int p = 0; p < pings; p++)
                {
                    xtf_ping_header.MagicNumber = 0xFACE;
                    xtf_ping_header.HeaderType = xtf_defines.XTF_HEADER_SONAR;
                    xtf_ping_header.NumChansToFollow = (ushort)channel_types.Length;
                    // Counts 256 bytes of ping header plus, per channel, 64 bytes of channel
                    // header and one byte a sample: two channels of 100 give 256 + 2 × 164 = 584.
                    xtf_ping_header.NumBytesThisRecord = (uint)(256 + channel_types.Length * (64 + samples));
                    xtf_ping_header.Year = 2024;
                    xtf_ping_header.Month = 5;
                    xtf_ping_header.Day = 17;
                    xtf_ping_header.Hour = 10;
                    // Time moves one second per ping, so ping 125 is minute 2, second 5; the hour
                    // is fixed, so times repeat after 3600 pings.
                    xtf_ping_header.Minute = (byte)(p / 60 % 60);
                    xtf_ping_header.Second = (byte)(p % 60);
                    xtf_ping_header.PingNumber = (uint)p;
                    xtf_ping_header.SensorPrimaryAltitude = altitude;
                    // Both coordinates drift by 0.0001 per ping.
                    xtf_ping_header.SensorXcoordinate = -70.5 + p * 0.0001;
                    xtf_ping_header.SensorYcoordinate = 41.25 + p * 0.0001;
                    writer.write_xtf_ping_header(bw);
                    for (int c = 0; c < channel_types.Length; c++)
                    {
                        xtf_ping_channel_header.ChannelNumber = (ushort)c;
                        xtf_ping_channel_header.SlantRange = slant_range;
                        xtf_ping_channel_header.NumSamples = (uint)samples;
                        xtf_ping_channel_header.ReservedSpace = new byte[6];
                        writer.write_xtf_ping_channel_header(bw);
                        List<int> data = new List<int>();
                        for (int i = 0; i < samples; i++) data.Add(sample(p, c, i));
                        // Written at one byte a sample, matching BytesPerSample above.
                        writer.write_xtf_ping_data(bw, (uint)samples, 1, data);
                    }
                }
            }
            return path;
        }
    }
}
